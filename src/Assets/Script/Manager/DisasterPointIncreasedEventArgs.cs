/*
 * Carries the number of disaster points just gained, as a float, to event listeners.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>Disaster points were gained.</summary>
    public class DisasterPointIncreasedEventArgs : EventArgs
    {
        public float points;

        public DisasterPointIncreasedEventArgs(float points)
        {
            this.points = points;
        }
    }
}
