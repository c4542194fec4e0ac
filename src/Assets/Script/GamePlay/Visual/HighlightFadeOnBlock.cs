/*
 * Keeps a reference-counted tint on one block. StartFadeIn adds a user and restarts a fade toward
 * full alpha; StartFadeOut removes a user and starts fading out only once no users remain. Update
 * derives alpha from TimeManager's round counter, not frame time, so the tint holds still while
 * gameTime does not advance. When a fade-out completes, Update raises onHighlightFadeEnd.
 */
using System;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Manager;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// Tints a block while disasters live on it. The tint fades in and out over
    /// DisasterManager.highlightFadeSpeed game rounds; each fade-in is matched by one fade-out.
    /// </summary>
    public class HighlightFadeOnBlock : MonoBehaviour
    {
        /// <summary>
        /// Raised once per completed fade-out, in the Update that reaches zero alpha and clears
        /// _fadingOut.
        /// </summary>
        public event Action onHighlightFadeEnd;

        public Block block;
        public Color color;
        public float alpha;
        /// <summary>
        /// Counts fade-ins not yet matched by a fade-out; it is clamped at zero, so extra fade-outs
        /// cannot make it negative.
        /// </summary>
        private int _users;
        private bool _fadingOut;
        private float _fromAlpha;
        private int _startTurn;

        public void StartFadeIn(Block block, Color color)
        {
            this.block = block;
            this.color = color;
            _users++;
            _Begin(false);
        }

        public void StartFadeOut()
        {
            _users = Mathf.Max(0, _users - 1);
            if (_users == 0)
            {
                _Begin(true);
            }
        }

        private void _Begin(bool fadeOut)
        {
            _fadingOut = fadeOut;
            // Starting from the current alpha keeps the tint continuous when a fade reverses
            // midway: alpha 0.6 fading in over 4 rounds gives 0.7, 0.8, 0.9, 1.0.
            _fromAlpha = alpha;
            _startTurn = TimeManager.Instance.gameTime;
        }

        void Update()
        {
            // At least one round, so a zero or negative highlightFadeSpeed cannot divide by zero;
            // the fade then completes one round after it began.
            float rounds = Mathf.Max(1, DisasterManager.Instance.highlightFadeSpeed);
            float t = Mathf.Clamp01((TimeManager.Instance.gameTime - _startTurn) / rounds);
            alpha = _fadingOut ? _fromAlpha * (1f - t) : _fromAlpha + (1f - _fromAlpha) * t;
            if (_fadingOut && t >= 1f)
            {
                _fadingOut = false;
                if (onHighlightFadeEnd != null)
                {
                    onHighlightFadeEnd();
                }
            }
        }
    }
}
