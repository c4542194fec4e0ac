/*
 * Carries the GamePhase just entered to event listeners; the previous phase is not included.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>The game phase has changed.</summary>
    public class GamePhaseChangeEventArgs : EventArgs
    {
        public GamePhase current;

        public GamePhaseChangeEventArgs(GamePhase current)
        {
            this.current = current;
        }
    }
}
