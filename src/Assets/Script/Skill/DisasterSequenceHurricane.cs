/*
 * Spawns a hurricane at its sequence end position and immediately sends it along the destination
 * positions in the sequence data.
 */
using UnityEngine;

using Assets.Script.Manager;
using Assets.Script.Data;

namespace Assets.Script.Skill{
    /// <summary>
    /// Use to handle the logic of hurricane, which is a kind of disaster sequence.
    /// </summary>
    public class DisasterSequenceHurricane : DisasterSequenceBase {

        public DisasterSequenceHurricane() {
        }

        /// <summary>
        /// Create a disaster from the current data.
        /// </summary>
        /// <param name="data"> SequenceData. </param>
        public override DisasterBase OnCreateSequenceDisaster(SequenceData data) {
            DisasterBase result = null;
            // All spawn parameters come straight from the SequenceData. Nothing is recalculated
            // here.
            result = DisasterManager.Instance.CreateDisaster(data.disasterType, data.endPosition, data.spreadRange, data.spreadReduce,
                data.disasterSequenceId, data.disasterUniqueId, data.blockId, data.scaleIncreaseOnSpread, data.damageIncreaseOnSpread);
            // Move starts from the spawn point, so destPositionList must already hold the route
            // when this runs.
            result.GetDisasterController().Move(result, data.endPosition, data.destPositionList);
            return result;
        }
    }
}
