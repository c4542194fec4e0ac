/*
 * Lets a hot cyclone that starts in a sea block choose a follow-on disaster from the block's
 * landscape types and send it along a track to the nearest start point. Land blocks are passed
 * straight to the base behaviour, which runs at once with no delay. For sea blocks, each landscape
 * type yields a candidate SequenceData. The candidates are sorted, and only the first is sent.
 * FindTheNearestTrack picks the closest key block with a start point, chooses one of its paths at
 * random, and turns that path's block ids into world positions for the spawned disaster to follow.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Debug = UnityEngine.Debug;

namespace Assets.Script.Skill {

    /// <summary>
    /// Use to handle the logic of hotcyclone, which is a kind of disaster sequence.
    /// </summary>
    public class DisasterSequenceHotCyclone : DisasterSequenceBase{

        public DisasterSequenceHotCyclone() {
        }

        public override void TriggerDisasterInBlock(DisasterSequenceInsideBlockStatic sequenceTable, Block affectBlock, 
            DisasterBase disaster, Vector3 pos, GlobalTableStatic global, int delay, bool isInstantTrigger = false) {
            
            BlockListStatic block = StaticDataManager.Instance.Get<BlockListStatic>(affectBlock.blockId);
            // A Sea value of exactly zero marks a land block. The delay argument is ignored here:
            // the base call always gets 0 and the instant flag.
            if (block.Sea == 0f) {
                // land block only.
                base.TriggerDisasterInBlock(sequenceTable, affectBlock, disaster, pos, global, 0, true);
                return;
            }    

            // for sea block only.
            List<SequenceData> sequence = new List<SequenceData>();
            List<ELandscapeType> landscapeType = affectBlock.GetLandscape().GetLandscapeTypeList();
            for (int i = 0; i < landscapeType.Count; i++) {
                EDisasterType type = EDisasterType.NONE;
                // The landscape enum name is turned into the matching property name on the
                // sequence table, so every landscape type must have a property with that name that
                // returns an int.
                string name = DisasterManager.Instance.TranslateStrToCamel(landscapeType[i].ToString());
                // Using name to get required DisasterType.
                int typeValue = (int)typeof(DisasterSequenceInsideBlockStatic).GetProperty(name).GetValue(sequenceTable, null);

                float landscapeWeight = affectBlock.GetLandscape().GetLandscapeWeightByType(landscapeType[i]);
                float random = GetSequenceRandom(landscapeWeight);
                type = (EDisasterType)typeValue;
                // Types that map to NONE are skipped, and so is the disaster's own type, so a
                // cyclone never chains into itself.
                if (type != EDisasterType.NONE && disaster.type != type) {
                    
                    float spreadReduce = global.SpreadReduce * disaster.spreadReduce;
                    int spreadRange = DisasterManager.Instance.GetDisasterSpreadRange(type);
                    int disasterUniqueId = DisasterManager.Instance.GenerateDisasterUniqueId(disaster.GetInstanceID());
                    // The destination list starts empty. It is filled only for the candidate that
                    // wins, once a track has been found.
                    sequence.Add(new SequenceData(type, global.HotcycloneDelay, pos, new List<Vector3>(), 
                        random, disaster.SequenceId, disasterUniqueId, affectBlock.blockId, spreadReduce, spreadRange, 
                        1f, 1f));
                }
            }

            // Only sequence[0] is used after sorting, so the comparer alone decides which
            // landscape's disaster is spawned.
            sequence.Sort(_sequenceComparer);
            if(sequence.Count > 0) {
                // find the nearest track point-> list between key blocks.
                DisasterTrackInfo info = DisasterManager.Instance.GetDisasterTrackDictionary()[sequence[0].blockId];
                List<Vector3> matchResult;
                bool result = FindTheNearestTrack(info, pos, out matchResult);
                // If no track key block has a registered start point, nothing is spawned and
                // TriggerInBlockDisasterType stays unchanged.
                if (result) {
                    sequence[0].endPosition = pos;
                    sequence[0].destPositionList = new List<Vector3>(matchResult);
                    disaster.TriggerInBlockDisasterType = sequence[0].disasterType;
                    DisasterSequenceManager.Instance.CreateSequenceDisaster(sequence[0].disasterType, sequence[0]);
                }
            }
        }

        private bool FindTheNearestTrack(DisasterTrackInfo trackInfo, Vector3 touchPos, out List<Vector3> toList) {
            bool result = false;
            toList = new List<Vector3>();

            float tmpdist = float.PositiveInfinity;
            int nearestKeyBlockId = -1;
            // This is a linear scan for the smallest distance. On a tie the id seen first is kept,
            // and ids with no start transform are ignored.
            foreach(int id in trackInfo.trackBlockIds.Keys) {
                Transform tmpTransform = null;
                bool boolResult = WorldManager.Instance.GetDisasterStartPointDic().TryGetValue(id, out tmpTransform);
                if(boolResult) {
                    float dist = Vector3.Distance(tmpTransform.position, touchPos);
                    if (dist < tmpdist) {
                        tmpdist = dist;
                        nearestKeyBlockId = id;
                    }
                }
            }
            
            if(nearestKeyBlockId != -1) {
                result = true;
                // calculate the random path index.
                int pathNumber = trackInfo.trackBlockIds[nearestKeyBlockId].Count;
                // Both arguments are ints, so this uses the integer overload with an exclusive
                // maximum. For example, pathNumber 3 gives 0, 1 or 2, and the floor changes
                // nothing.
                float pathInxe = UnityEngine.Random.Range(0, pathNumber);
                int pathI = Mathf.FloorToInt(pathInxe);
                List<int> tmpIdList = trackInfo.trackBlockIds[nearestKeyBlockId][pathI];

                // convert blockId-> transform position.
                for(int i = 0; i < tmpIdList.Count; i++) {
                    int blockId = tmpIdList[i];
                    Block block = WorldManager.Instance.GetBlockDictionary()[blockId];
                    toList.Add(block.transform.position);
                }
            }

            return result;
        }
    }
}
