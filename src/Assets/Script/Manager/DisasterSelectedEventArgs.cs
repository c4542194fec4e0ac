using System;

namespace Assets.Script.Manager
{
    /// <summary>A disaster on the map was selected.</summary>
    public class DisasterSelectedEventArgs : EventArgs
    {
    }
}
