using System;

namespace Assets.Script.Manager
{
    /// <summary>An awareness prevent countdown began in a region.</summary>
    public class AwarenessCountDownBeginEventArgs : EventArgs
    {
        public int regionId;

        public AwarenessCountDownBeginEventArgs(int regionId)
        {
            this.regionId = regionId;
        }
    }
}
