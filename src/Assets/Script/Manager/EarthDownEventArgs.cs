using System;

namespace Assets.Script.Manager
{
    /// <summary>Pointer pressed on the globe.</summary>
    public class EarthDownEventArgs : EventArgs
    {
    }
}
