using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Skill;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>Shows the damage a disaster deals as the city's floating "-n" number (SourceNode's DisasterDamageInfo).</summary>
    public class DisasterDamageVFXManager : MonoBehaviour
    {
        public void Initialize()
        {
        }

        public void Reset()
        {
        }

        public void PlayDisasterDamageVFXOnSourceIcon(DisasterBase disaster, long damage, int sourceId)
        {
            SourceNode source = WorldManager.Instance.GetSourceNode(sourceId);
            if (source != null)
            {
                source.DisplayDisasterDamageInfo(damage);
            }
        }
    }
}
