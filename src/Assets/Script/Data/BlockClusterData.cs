using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    /// <summary>
    /// Key blocks are the blocks where a placed disaster becomes a real one: their landscape has a
    /// disaster in the placeholder row of DisasterSequence. They are grouped into clusters of touching
    /// blocks of one landscape; the first id of each cluster is its leader, which shows the icon.
    /// </summary>
    public class BlockClusterData
    {
        public ClusterAlgorithm clusterAlgorithm;

        public BlockClusterData()
        {
            clusterAlgorithm = new ClusterAlgorithm();
        }

        /// <summary>The clusters of the blocks that highlight now (the same set is used to switch the highlight off).</summary>
        public Dictionary<ELandscapeType, List<List<int>>> GetCurrentBlockCluster(bool isHighlight)
        {
            Dictionary<ELandscapeType, List<List<int>>> result = new Dictionary<ELandscapeType, List<List<int>>>();
            Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
            HashSet<int> visited = new HashSet<int>();
            List<int> ids = new List<int>(blocks.Keys);
            ids.Sort();
            foreach (int id in ids)
            {
                if (visited.Contains(id) || !clusterAlgorithm.ShouldBlockHighlight(id))
                {
                    continue;
                }
                ELandscapeType type = blocks[id].GetBlockLandscapeType();
                List<int> cluster = new List<int>();
                Queue<int> open = new Queue<int>();
                open.Enqueue(id);
                visited.Add(id);
                while (open.Count > 0)
                {
                    int current = open.Dequeue();
                    cluster.Add(current);
                    foreach (int next in blocks[current].GetNeighbourBlockIdList())
                    {
                        if (blocks.ContainsKey(next) && !visited.Contains(next) && blocks[next].GetBlockLandscapeType() == type && clusterAlgorithm.ShouldBlockHighlight(next))
                        {
                            visited.Add(next);
                            open.Enqueue(next);
                        }
                    }
                }
                if (!result.ContainsKey(type))
                {
                    result[type] = new List<List<int>>();
                }
                result[type].Add(cluster);
            }
            return result;
        }

        public class ClusterAlgorithm
        {
            public virtual bool ShouldBlockHighlight(int blockId)
            {
                Block block;
                if (!WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out block) || block.GetBlockLandscapeType() == ELandscapeType.NONE)
                {
                    return false;
                }
                DisasterSequenceStatic row = StaticDataManager.Instance.Get<DisasterSequenceStatic>((int)EDisasterType.DisasterPlaceHolder);
                return DisasterSequenceManager.GetLandscapeValue(row, block.GetBlockLandscapeType()) > 0;
            }
        }
    }

    /// <summary>Scenario 2: only key blocks of the landscape groups unlocked by learnt UNLOCK_KEYBLOCK abilities highlight.</summary>
    public class BlockClusterData_Scenario2 : BlockClusterData
    {
        public BlockClusterData_Scenario2()
        {
            clusterAlgorithm = new UnlockedClusterAlgorithm();
        }

        public class UnlockedClusterAlgorithm : ClusterAlgorithm
        {
            public override bool ShouldBlockHighlight(int blockId)
            {
                AbilityManager_Scenario2 abilities = AbilityManager.Instance as AbilityManager_Scenario2;
                return base.ShouldBlockHighlight(blockId) && abilities != null
                    && abilities.LearntUnlockKeyblockLevelList.Contains((int)WorldManager.Instance.GetBlockDictionary()[blockId].GetBlockLandscapeType());
            }
        }
    }
}
