using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    /// <summary>
    /// HUD damage effects: a hit effect at the city and a damage number that stays for displayTime seconds.
    /// </summary>
    public class DisasterDamageVFXManager : MonoBehaviour
    {
        public class DamageDisplay
        {
            public int sourceId;
            public EDisasterType type;
            public long damage;
            public float time;
        }

        public float displayTime = 2f;
        public List<DamageDisplay> activeDisplays = new List<DamageDisplay>();

        public void Initialize()
        {
            Reset();
        }

        public void Reset()
        {
            activeDisplays.Clear();
        }

        public void PlayDisasterDamageVFXOnSourceIcon(DisasterBase disaster, long damage, int sourceId)
        {
            long shown = (long)(damage * DisasterManager.Instance.displayMultiplyOnDamage);
            activeDisplays.Add(new DamageDisplay() { sourceId = sourceId, type = disaster.type, damage = shown });
            GameObject hit = DisasterManager.Instance.CreateDisasterHitVfx(disaster.type);
            if (hit != null)
            {
                hit.transform.position = WorldManager.Instance.GetSourceNode(sourceId).transform.position;
            }
        }

        void Update()
        {
            for (int i = activeDisplays.Count - 1; i >= 0; i--)
            {
                activeDisplays[i].time += Time.deltaTime;
                if (activeDisplays[i].time >= displayTime)
                {
                    activeDisplays.RemoveAt(i);
                }
            }
        }
    }
}
