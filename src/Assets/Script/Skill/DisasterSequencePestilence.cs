/*
 * Handles pestilence sequences, using the base logic for spreading inside cities and a pooled
 * pestilence-specific effect for spread visuals.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Utilities;
using Debug = UnityEngine.Debug;

namespace Assets.Script.Skill {
    
    public class DisasterSequencePestilence : DisasterSequenceBase {
        public DisasterSequencePestilence() {
        }

        /// <summary>
        /// Trigger the disaster sequence inside of the city.
        /// </summary>
        /// <param name="disaster"> Affected disaster.</param>
        /// <param name="disasterSequenceId"> Affected disaster sequence Id. </param>
        public override void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global) {
            // Adds nothing to the base behaviour. It is kept as its own override point for
            // pestilence.
            base.TriggerDisasterInCity(disaster, disasterSequenceId, blockTable, sequenceTable, global);
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound) {

            // The spawned object is stored in the inherited spreadVFXObj field, replacing any
            // earlier reference held there.
            spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_PESTILENCE);
            VFXDisasterSpread spreadComp = spreadVFXObj.GetComponent<VFXDisasterSpread>();
            // If the pooled prefab has no VFXDisasterSpread, the effect is never registered and
            // null is returned.
            if (spreadComp != null) {
                spreadComp.Initialize(startPosition, endPosition, leftDelayRound, 0f);
                // Effects are registered by the GameObject's instance id, so each pooled spawn
                // gets its own entry.
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadComp);
            }

            return spreadComp;
        }
    }
}
