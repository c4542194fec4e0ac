using System;

namespace Assets.Script.Manager
{
    /// <summary>A disaster chain finished.</summary>
    public class DisasterSequenceEndEventArgs : EventArgs
    {
    }
}
