/*
 * Carries the time factor before and after a speed change, so listeners can compare them, for
 * example 1 before and 2 after.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>The time factor changed.</summary>
    public class GameSpeedChangeEventArgs : EventArgs
    {
        public float previousFactor;
        public float currentFactor;

        public GameSpeedChangeEventArgs(float previousFactor, float currentFactor)
        {
            this.previousFactor = previousFactor;
            this.currentFactor = currentFactor;
        }
    }
}
