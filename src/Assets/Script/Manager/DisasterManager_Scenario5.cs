/*
 * Scenario 5 disaster manager that turns earned disaster tokens into hot air disasters on randomly
 * chosen blocks. CalcDisasterCandidateBlocks draws distinct candidates from the blocks the cluster
 * algorithm currently highlights, and HighlightDisasterCandidateBlocks shows them.
 * TriggerDisastersOnCandidateBlocks spawns one disaster per candidate, spends that many tokens
 * from the disaster point manager and empties the list. A token countdown value is reset with the
 * base state and saved alongside it.
 */
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 情景5的disaster manager
    /// </summary>
    public class DisasterManager_Scenario5 : DisasterManager
    {
        /// <summary>
        /// 图腾倒计时
        /// </summary>
        public int TokenCountDown { get; set; }

        #region Overrides

        public override void Reset()
        {
            base.Reset();
            TokenCountDown = 0;
        }

        /// <summary>
        /// Zero or negative token counts return early and leave any earlier candidate list
        /// untouched.
        /// </summary>
        public override void CalcDisasterCandidateBlocks(int disasterTokenCount)
        {
            if (disasterTokenCount <= 0)
            {
                return;
            }

            List<int> blockIdList = new List<int>();
            foreach (Block block in WorldManager.Instance.GetBlockDictionary().Values)
            {
                int id = block.blockId;
                if (_blockClusterData.clusterAlgorithm.ShouldBlockHighlight(id))
                {
                    blockIdList.Add(id);
                }
            }

            _disasterCandidateBlocks.Clear();
            // Draws without replacement: each pick removes its block, so no block is chosen twice.
            // With 3 tokens and only 2 eligible blocks, the loop stops after 2 candidates.
            for (int i = 0; i < disasterTokenCount; i++)
            {
                // 如果合法格子数量为0，提前结束挑选
                int count = blockIdList.Count;
                if (count == 0)
                {
                    break;
                }

                // 挑选格子
                int idx = Random.Range(0, count);
                _disasterCandidateBlocks.Add(blockIdList[idx]);
                blockIdList.RemoveAt(idx);
            }
        }

        public override List<int> GetDisasterCandidateBlocks()
        {
            return _disasterCandidateBlocks;
        }

        protected override void CleanDisasterCandidateBlocks()
        {
            _disasterCandidateBlocks.Clear();
        }

        public override void HighlightDisasterCandidateBlocks(bool isHighlight)
        {
            for (int i = 0; i < _disasterCandidateBlocks.Count; i++)
            {
                Block block = WorldManager.Instance.GetBlockDictionary()[_disasterCandidateBlocks[i]];
                // Candidates that no longer pass ShouldBlockHighlight are left unhighlighted.
                if (_blockClusterData.clusterAlgorithm.ShouldBlockHighlight(block.blockId))
                {
                    block.OnHighlight(isHighlight);
                }
            }
        }

        public override void TriggerDisastersOnCandidateBlocks()
        {
            // The tokens spent equal the number of candidates. This can be fewer than the tokens
            // passed to CalcDisasterCandidateBlocks when eligible blocks ran out.
            int count = _disasterCandidateBlocks.Count;
            // 创建灾害
            for (int i = 0; i < count; i++)
            {
                Block block = WorldManager.Instance.GetBlockDictionary()[_disasterCandidateBlocks[i]];
                DisasterBase db = CreateDisaster(EDisasterType.HOTAIR, block.transform.position, 0);
            }

            // 扣除消耗的图腾数
            disasterPointManager.DecreaseAvailableDisasterCount(count);

            // 清空候选列表
            CleanDisasterCandidateBlocks();
        }

        public override Dictionary<string, object> Serialize(Assets.Script.SaveLoad.SerializationContext context)
        {
            // Base fields come first, then the countdown is added under its own key in the same
            // dictionary.
            Dictionary<string, object> data = new Dictionary<string, object>();
            // BASE
            data = base.Serialize(context);
            // TOKEN_COUNTDOWN
            data[T(SaveLoadItem.TOKENCOUNTDOWN)] = TokenCountDown;

            return data;
        }

        public override void Deserialize(Assets.Script.SaveLoad.SerializationContext context, CWDictionary<string, object> data)
        {
            // BASE
            base.Deserialize(context, data);
            // TOKEN_COUNTDOWN
            TokenCountDown = System.Convert.ToInt32(data[T(SaveLoadItem.TOKENCOUNTDOWN)]);
        }

        #endregion
    }
}
