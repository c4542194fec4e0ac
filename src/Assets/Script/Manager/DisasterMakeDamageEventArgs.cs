using System;

namespace Assets.Script.Manager
{
    /// <summary>A disaster made damage.</summary>
    public class DisasterMakeDamageEventArgs : EventArgs
    {
    }
}
