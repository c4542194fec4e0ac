/*
 * Event data carrying cityId, the id of the city Leo travels to.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>Leo travels to a city.</summary>
    public class LeoTravelEventArgs : EventArgs
    {
        public int cityId;

        public LeoTravelEventArgs(int cityId)
        {
            this.cityId = cityId;
        }
    }
}
