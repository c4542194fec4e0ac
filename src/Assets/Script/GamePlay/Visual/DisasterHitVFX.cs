using UnityEngine;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>Pooled hit effect of one disaster type; it returns itself to the pool after its duration.</summary>
    public class DisasterHitVFX : MonoBehaviour
    {
        public EDisasterType disasterType;
        public float duration = 2f;
        private float _time;

        public void Reset()
        {
            _time = 0f;
        }

        void Update()
        {
            _time += Time.deltaTime;
            if (_time >= duration)
            {
                _time = 0f;
                SimpleObjectPool.Instance.RecycleObject(gameObject);
            }
        }
    }
}
