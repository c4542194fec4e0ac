using System;

namespace Assets.Script.Manager
{
    /// <summary>A region was hit.</summary>
    public class OnRegionAffectedArgs : EventArgs
    {
    }
}
