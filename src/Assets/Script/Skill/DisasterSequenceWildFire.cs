/*
 * Gives wildfire spreads their own pooled visual effect, set up and registered with the sequence
 * manager like the other spread effects.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Utilities;
using Debug = UnityEngine.Debug;

namespace Assets.Script.Skill {
    
    public class DisasterSequenceWildFire : DisasterSequenceBase {

        public DisasterSequenceWildFire() {
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound) {

            // The spawned object is stored in the inherited spreadVFXObj field.
            spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_WILDFIRE);
            VFXDisasterSpread spreadComp = spreadVFXObj.GetComponent<VFXDisasterSpread>();
            // If the component is missing, nothing is registered and null is returned.
            if (spreadComp != null) {
                spreadComp.Initialize(startPosition, endPosition, leftDelayRound, 0f);
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadComp);
            }
            return spreadComp;
        }
    }
}
