using System;

namespace Assets.Script.Manager
{
    /// <summary>A dark force point effect reached the HUD.</summary>
    public class DarkForcePointVFXArriveDestEventArgs : EventArgs
    {
    }
}
