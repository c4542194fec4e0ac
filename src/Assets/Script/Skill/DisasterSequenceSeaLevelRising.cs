/*
 * Starts sea level rising as a camera-driven sequence. Only two specific blocks can start it, and
 * it never spreads out of its block.
 */
using UnityEngine;

using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;

namespace Assets.Script.Skill {
    
    public class DisasterSequenceSeaLevelRising : DisasterSequenceBase {

        public DisasterSequenceSeaLevelRising() {
        }

        public override DisasterBase OnCreateSequenceDisaster(SequenceData data) {
            DisasterBase result = null;
            Block block = WorldManager.Instance.GetBlockDictionary()[data.blockId];
            // If this disaster has already occurred once in the block, nothing new is created.
            if (block.IsDisasterOnceInBlock(data.disasterType, data.disasterUniqueId)) {
                return null;
            }

            // Each supported block id starts its own camera sequence. Any other block logs a
            // warning and returns null.
            if (data.blockId == 1006) {
                result = CameraControl.Instance.StartSeaLevelRisingSequence1();
            } else if(data.blockId == 6010) {
                result = CameraControl.Instance.StartSeaLevelRisingSequence2();
            } else {
                Debug.LogWarning("affect block is unexpected!");
            }
            return result;
        }

        /// <summary>
        /// Empty override, so sea level rising never spreads to other blocks.
        /// </summary>
        public override void TriggerDisasterOutBlock(DisasterSequenceStatic sequenceTable, Block affectBlock, DisasterBase disaster, GlobalTableStatic global) {
        }
    }
}
