/*
 * Spreads riots from a disaster to nearby cities by queueing delayed sequence entries. Riots never
 * trigger outside cities.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;

namespace Assets.Script.Skill {
    
    public class DisasterSequenceRiot : DisasterSequenceBase {

        /// <summary>
        /// Empty on purpose, so riots never run the base out-of-city trigger.
        /// </summary>
        public override void TriggerDisasterOutCity(DisasterBase disaster) {
        }

        public override bool GenerateOutCityDisaster(SourceNode source, DisasterBase disaster) {
            bool result = false;
            
            // Riots are only queued once the game phase allows them.
            if(!_isGamePhaseQualified(EDisasterType.RIOT)) {
                return false;
            }
            GlobalTableStatic global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            // A city is skipped if it is destroyed, already holds this disaster's unique id, or is
            // already influenced by human conflict, so each city is queued at most once.
            if (!source.GetIsDestroyed() && !source.CityDisasterList.Contains(disaster.UniqueId) && !source.HumanConflictInfluenced) {

                // -- Calculate the spread delay.
                int delay = disaster.SpreadDelay;
                // The delay is clamped up to the minimum. For example, a spread delay of 1 with a
                // minimum of 3 becomes 3.
                if (delay < DisasterManager.Instance.HumanConflictSpreadDelayMin) {
                    delay = DisasterManager.Instance.HumanConflictSpreadDelayMin;
                }

                float scale = global.ScaleIncrease * disaster.ScaleIncreaseOnSpread;
                float damage = global.DamageIncrease * disaster.DamageIncreaseOnSpread;
                // Each hop shrinks the range by one, so a riot with range 3 queues children with
                // range 2.
                int range = disaster.spreadRange - 1;
                SequenceData data = new SequenceData(disaster.type, delay, disaster.transform.position,
                    source.transform.position, 1f, disaster.SequenceId, disaster.UniqueId, source.BelongBlock, 1f, range, scale, damage, 0);
                DisasterSequenceManager.Instance.InsertInDisasterSequence(disaster.UniqueId, data);

                result = true;
            }
            return result;
        }
    }
}
