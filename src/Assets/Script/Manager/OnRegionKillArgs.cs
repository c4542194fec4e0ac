using System;

namespace Assets.Script.Manager
{
    /// <summary>A region was destroyed.</summary>
    public class OnRegionKillArgs : EventArgs
    {
    }
}
