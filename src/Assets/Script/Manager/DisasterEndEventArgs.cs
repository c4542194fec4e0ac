/*
 * Wraps the disaster that has just ended, in the same shape as DisasterBeginEventArgs, for event
 * listeners.
 */
using System;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    /// <summary>A disaster ended.</summary>
    public class DisasterEndEventArgs : EventArgs
    {
        public DisasterBase disaster;

        public DisasterEndEventArgs(DisasterBase disaster)
        {
            this.disaster = disaster;
        }
    }
}
