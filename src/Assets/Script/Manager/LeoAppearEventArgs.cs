/*
 * Event data carrying sourceId, the city id where Leo appeared, to listeners.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>Leo appeared in a city.</summary>
    public class LeoAppearEventArgs : EventArgs
    {
        public int sourceId;

        public LeoAppearEventArgs(int sourceId)
        {
            this.sourceId = sourceId;
        }
    }
}
