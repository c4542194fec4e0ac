/*
 * Carries the number of dark force points just gained, as a float, to event listeners.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>Dark force points were gained.</summary>
    public class DarkForcePointIncreasedEventArgs : EventArgs
    {
        public float points;

        public DarkForcePointIncreasedEventArgs(float points)
        {
            this.points = points;
        }
    }
}
