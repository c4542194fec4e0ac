/*
 * Carries the TimeManager.EGameState that was left and the one that was entered, so listeners can
 * react to one specific transition.
 */
using System;

namespace Assets.Script.Manager
{
    /// <summary>The game state changed.</summary>
    public class GameStateChangeEventArgs : EventArgs
    {
        public TimeManager.EGameState previous;
        public TimeManager.EGameState current;

        public GameStateChangeEventArgs(TimeManager.EGameState previous, TimeManager.EGameState current)
        {
            this.previous = previous;
            this.current = current;
        }
    }
}
