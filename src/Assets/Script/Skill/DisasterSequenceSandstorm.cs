/*
 * Gives sandstorm spreads their own pooled visual effect, which starts, ends and counts down delay
 * rounds like the other spread effects.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Utilities;

namespace Assets.Script.Skill {
    
    public class DisasterSequenceSandstorm : DisasterSequenceBase {

        public DisasterSequenceSandstorm() {
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound) {

            // The spawned object is stored in the inherited spreadVFXObj field.
            spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_SANDSTORM);
            VFXDisasterSpread spreadComp = spreadVFXObj.GetComponent<VFXDisasterSpread>();
            // If the prefab has no VFXDisasterSpread, it is not registered and null is returned.
            if (spreadComp != null) {
                spreadComp.Initialize(startPosition, endPosition, leftDelayRound, 0f);
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadComp);
            }

            return spreadComp;
        }
    }
}
