using System;

namespace Assets.Script.Manager
{
    /// <summary>A disaster point effect reached the HUD.</summary>
    public class DisasterPointVFXArriveDestEventArgs : EventArgs
    {
    }
}
