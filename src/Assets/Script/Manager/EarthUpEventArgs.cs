using System;

namespace Assets.Script.Manager
{
    /// <summary>Pointer released on the globe.</summary>
    public class EarthUpEventArgs : EventArgs
    {
    }
}
