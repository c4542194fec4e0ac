using UnityEngine;
using Assets.Script.Data;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// Pooled effect that travels from a disaster to the place of its delayed follow-on, arriving
    /// when the delay runs out. DisasterSequenceManager ticks it once per period.
    /// </summary>
    public class VFXDisasterSpread : MonoBehaviour
    {
        public Vector3 startPosition;
        public Vector3 endPosition;
        public int LeftDelayRound;
        private int _totalRound;
        private float _startProgress;

        public float Progress
        {
            get { return _totalRound <= 0 ? 1f : _startProgress + (1f - _startProgress) * (1f - (float)LeftDelayRound / _totalRound); }
        }

        public void Initialize(Vector3 start, Vector3 end, int leftDelayRound, float startProgress)
        {
            startPosition = start;
            endPosition = end;
            LeftDelayRound = leftDelayRound;
            _totalRound = leftDelayRound;
            _startProgress = startProgress;
            _Place();
        }

        /// <summary>One period passed; returns true once the effect has arrived.</summary>
        public bool OnUpdatePerPeriod()
        {
            LeftDelayRound--;
            _Place();
            return LeftDelayRound <= 0;
        }

        private void _Place()
        {
            Vector3 center = GameConstConfig.earthcenter;
            Vector3 dir = Vector3.Lerp(startPosition - center, endPosition - center, Progress);
            transform.position = center + dir.normalized * GameConstConfig.disasterHeight;
        }
    }
}
