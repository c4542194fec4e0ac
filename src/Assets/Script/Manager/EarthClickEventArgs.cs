using System;
using Assets.Script.Data;

namespace Assets.Script.Manager
{
    /// <summary>A click on the globe, with the region and block hit (either may be null).</summary>
    public class EarthClickEventArgs : EventArgs
    {
        public Region region;
        public Block block;

        public EarthClickEventArgs(Region region, Block block)
        {
            this.region = region;
            this.block = block;
        }
    }
}
