using System;

namespace Assets.Script.Manager
{
    /// <summary>An awareness prevent countdown ended in a region.</summary>
    public class AwarenessCountDownEndEventArgs : EventArgs
    {
        public int regionId;

        public AwarenessCountDownEndEventArgs(int regionId)
        {
            this.regionId = regionId;
        }
    }
}
