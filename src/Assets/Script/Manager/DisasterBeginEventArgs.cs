/*
 * Wraps the disaster that has just started so that event listeners receive it as their argument.
 */
using System;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    /// <summary>A disaster started.</summary>
    public class DisasterBeginEventArgs : EventArgs
    {
        public DisasterBase disaster;

        public DisasterBeginEventArgs(DisasterBase disaster)
        {
            this.disaster = disaster;
        }
    }
}
