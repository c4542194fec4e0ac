/*
 * Drives the disaster precast preview. Every frame it casts a ray through the earth camera's
 * viewport centre, and when the aimed block changes it clears the old preview and runs a
 * breadth-first spread from the new block over neighbours, city links, famine sources and
 * hurricane tracks. Reached blocks are grouped by ring, cities on them get a damage estimate on
 * their icons, and each new block adds to a temperature value that is sent to the HUD every frame.
 * A coroutine then pulses the rings outward until the next reset, and DestroyManual restores
 * everything Start changed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Plugin.Models;
using Assets.Script.Skill;
using Assets.Script.Skill.Generate;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.UI;
using ELandscapeType = Assets.Script.Data.ELandscapeType;

/// <summary>
/// 灾害预演场景管理
/// </summary>
public class DisasterPrecastEffect : MonoBehaviour
{
    /// <summary>
    /// Viewport centre used for the picking ray; ViewportPointToRay ignores the z value.
    /// </summary>
    public static Vector3 s_ray_viewPos = new Vector3(0.5f, 0.5f, 0);
    public static Vector3 s_ray_direction = Vector3.forward;

    public Camera m_EarthCamera;

    /// <summary>
    /// 射线
    /// </summary>
    private Ray m_HighLightRay;

    /// <summary>
    /// 当前看向的Block
    /// </summary>
    private Block m_CurrentLookBlock;

    /// <summary>
    /// 所有传播的Block
    /// </summary>
    private HashSet<Block> m_AllSpreadBlocks;

    /// <summary>
    /// 分圈传播整理
    /// </summary>
    private Dictionary<int, HashSet<Block>> m_BlockOrganizedBySpread;

    /// <summary>
    /// 被攻击的根据地
    /// </summary>
    private List<SourceIcon> m_AttackedSourceIcons;

    /// <summary>
    /// 灾害温度
    /// </summary>
    private float m_fDisasterTemperature = 0;

    /// <summary>
    /// 缓存颜色
    /// </summary>
    private float cache_color_landcape_max;

    /// <summary>
    /// 闪烁动画Coroutine
    /// </summary>
    private Coroutine m_SpreadAnimationCoroutine;
    // Use this for initialization
    void Start()
    {
        // Saves the level-3 landscape alpha so DestroyManual can restore it, then sets level 3
        // equal to level 1 for the length of the preview; the saved value is also the peak alpha
        // given to the looked-at block in the pulse animation.
        cache_color_landcape_max = WorldManager.Instance.color_landcape_level3;
        WorldManager.Instance.color_landcape_level3 = WorldManager.Instance.color_landcape_level1;
        DisasterManager.Instance.HighlightKeyBlock(true);
        // Find returns null when the path does not match the scene hierarchy, and GetComponent
        // would then throw, so this camera path must exist.
        m_EarthCamera = GameObject.Find("CameraObject/CameraContainer/EarthCamera").GetComponent<Camera>();
        m_BlockOrganizedBySpread = new Dictionary<int, HashSet<Block>>();
        m_AllSpreadBlocks = new HashSet<Block>();
        m_AttackedSourceIcons = new List<SourceIcon>();

        m_BlockOrganizedBySpread = new Dictionary<int, HashSet<Block>>();
        // The HUD gets the starting temperature of 0 at once; Update then sends the current value
        // every frame.
        Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        hudPanel.OnDisasterPrecastOpen(m_fDisasterTemperature);
        // Money-pack effects and rings in every region are hidden while the preview is open;
        // DestroyManual enables them again.
        foreach (var pair in WorldManager.Instance.GetRegionDictionary())
        {
            if (null != pair.Value.moneyPackVFX)
            {
                pair.Value.moneyPackVFX.DisableMeshRenderer();
            }
            if (null != pair.Value.moneyPackRing)
            {
                pair.Value.moneyPackRing.DisableMeshRenderer();
            }
        }
    }

    /// <summary>
    /// Undoes one preview. The coroutine is stopped first so it cannot write alpha values after the
    /// reset. Then the icon on the looked-at block is hidden, every spread block goes back to level
    /// 1 alpha, rings and sets are cleared, damage previews are removed from city icons, and the
    /// temperature returns to 0.
    /// </summary>
    private void ResetAll()
    {
        if (null != m_SpreadAnimationCoroutine)
        {
            StopCoroutine(m_SpreadAnimationCoroutine);
            m_SpreadAnimationCoroutine = null;
        }
        if (null != m_CurrentLookBlock)
        {
            // The icon object must carry a BlockIndicator; SetLookAtBlock shows the disaster icon
            // through the same component.
            BlockIndicator indicator = m_CurrentLookBlock.LandscapeIconObj.GetComponent<BlockIndicator>();
            indicator.HideDisasterIcon();
        }
        foreach (var block in m_AllSpreadBlocks)
        {
            block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level1);
        }
        m_AllSpreadBlocks.Clear();

        m_CurrentLookBlock = null;
        m_BlockOrganizedBySpread.Clear();
        foreach (var pair in m_AttackedSourceIcons)
        {
            pair.ExitPrecastDamage();
        }
        m_AttackedSourceIcons.Clear();

        m_fDisasterTemperature = 0;
    }

    /// <summary>
    /// Records a block at ring nSpread only once. A block already in m_AllSpreadBlocks is ignored
    /// entirely, so it keeps its first ring and adds no second damage estimate or temperature.
    /// </summary>
    private void AddSpreadBlock(Block block,int nSpread,int nDisasterType,int nDisaterLifeTimeAttenuation = 0)
    {
        if (m_AllSpreadBlocks.Contains(block))
        {
            return;
        }
        // 加入列表
        m_AllSpreadBlocks.Add(block);
        // 按层加入
        if (!m_BlockOrganizedBySpread.ContainsKey(nSpread))
        {
            m_BlockOrganizedBySpread.Add(nSpread, new HashSet<Block>());
        }
        m_BlockOrganizedBySpread[nSpread].Add(block);

        //如果有城市
        int nCityId = block.GetCityIdOnBlock();
        // A positive city id means a city sits on the block, so its icon gets a damage estimate.
        if (nCityId > 0)
        {
            var sourcePanle = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            var sourceNode = WorldManager.Instance.GetSourceNode(nCityId);
            var srcIcon = sourcePanle.GetSourceIcon(sourceNode.m_sourceId);


            if (null != srcIcon)
            {
                // Estimate: the lifetime for the current phase minus the attenuation, times this
                // block's damage, then passed through the city node's own GetRealDamage. For
                // example, lifetime 5, attenuation 2 and damage 10 give 3 × 10 = 30 before
                // GetRealDamage.
                var nDisasterLifeTime = DisasterManager.Instance.GetDisasterLifeTime((EDisasterType)nDisasterType, (int)WorldManager.Instance.CurrentGamePhase);
                nDisasterLifeTime -= nDisaterLifeTimeAttenuation;

                var nDamage = DisasterManager.Instance.GetDisasterDamage((EDisasterType)nDisasterType, block);
                var nDamagePerLifeTime = nDamage * nDisasterLifeTime;
                // The int cast truncates the result toward zero.
                var nRealDamage = (int)(sourceNode.GetRealDamage(nDamagePerLifeTime, (EDisasterType)nDisasterType)); 
                srcIcon.PrecastDamage(nRealDamage);
                // Kept so ResetAll can call ExitPrecastDamage on the icon.
                m_AttackedSourceIcons.Add(srcIcon);
            }
        }
       
        //计算灾害播散的温度

        var wordManager = WorldManager.Instance;
        // Only the first row with positive IncreaseCarbon for this disaster and game phase is
        // used. IncreaseCarbon / MaxCarbonAmount is added once for each newly added block, so five
        // new blocks add five times that ratio.
        var disasterTableStaticList = StaticDataManager.Instance.Filter<DisasterTableStatic>(o => o.DisasterId == nDisasterType
            && o.IncreaseCarbon > 0
            && o.DisasterStage == (int)wordManager.CurrentGamePhase);
        if (null != disasterTableStaticList && disasterTableStaticList.Count > 0)
        {
            var globalTableStatic = StaticDataManager.Instance.Get<GlobalTableStatic>(wordManager.GlobalTableReadLine);
            m_fDisasterTemperature += (disasterTableStaticList[0].IncreaseCarbon / globalTableStatic.MaxCarbonAmount);
        }

    }

   
    /// <summary>
    /// 设置看向的物体
    /// </summary>
    /// <param name="block">Block.</param>
    private void SetLookAtBlock(Block block)
    {
        // Same block as the last frame: the running preview is kept rather than rebuilt.
        if (block == m_CurrentLookBlock)
        { // 与被看向的相同，继续
            return;
        }
        // 先重置上次的
        if (null != m_CurrentLookBlock)
        {
            // Any change of target clears the old preview first, including a change to nothing or
            // to a block that fails the checks below.
            ResetAll();
        }
        if (null == block)//被看相同，但现在没有东西可看
        {
            return;
        }
        // A block that DisasterManager does not mark for disaster highlighting starts no preview.
        if(!DisasterManager.Instance.ShouldBlockHighlightForDisaster(block.blockId))
        {
            return;
        }            

        // The landscape type name is turned into camel case and read by reflection as a property
        // of the placeholder sequence row, which gives the disaster id for that landscape. Each
        // landscape type that reaches this point needs a matching int property.
        string strType = DisasterManager.Instance.TranslateStrToCamel(block.GetBlockLandscapeType().ToString());
        var disasterSequence = StaticDataManager.Instance.Get<DisasterSequenceStatic>((int)EDisasterType.DisasterPlaceHolder);
        int nDisasterType = (int)disasterSequence.GetType().GetProperty(strType).GetValue(disasterSequence, null);

        // Zero means this landscape has no disaster to preview.
        if (0 == nDisasterType)
        {
            return;
        }

        // The disaster's own sequence row. Its per-landscape properties decide, in the loop below,
        // whether the disaster may spread onto a block.
        var sequenceData = StaticDataManager.Instance.Get<DisasterSequenceStatic>(nDisasterType);
        if (null == sequenceData)
        {
            return;
        }


        //触发新的
        m_CurrentLookBlock = block;
        //触发灾害图标
        var vfxData = DisasterManager.Instance.DisasterVFXBgPrefabDictionary[(EDisasterType)nDisasterType];
        var hintIcon = vfxData.hintIcon;

        // The icon is hidden again by ResetAll.
        m_CurrentLookBlock.LandscapeIconObj.GetComponent<BlockIndicator>().ShowDisasterIcon(hintIcon);

        //开始遍历灾害列表
        HashSet<int> openSet = new HashSet<int>();
        // openSet holds the ids of blocks that are waiting in the queue, so a pending block is not
        // queued twice. An id is removed when its block is dequeued, and m_AllSpreadBlocks is the
        // real visited check.
        var queue = new Queue<BlockSpread>();
        openSet.Add(m_CurrentLookBlock.blockId);
        // The start block is ring 0 and may spread both to neighbours and through city links.
        queue.Enqueue(new BlockSpread(m_CurrentLookBlock, 0, true, true));
        while (true)
        {
            if (queue.Count == 0)
            {
                break;
            }
            BlockSpread item = queue.Dequeue();
            Block curBlock = item.block;
            int nSpread = item.spread;
            openSet.Remove(curBlock.blockId);
            // Blocks already added are skipped. This includes famine and hurricane targets that
            // were added directly, so they are never expanded.
            if (m_AllSpreadBlocks.Contains(curBlock))
            {
                continue;
            }


            //1. 压制方式判断
            if(!DisasterManager.Instance.ShouldBlockHighlightForDisaster(curBlock.blockId))
            {
                continue;
            }
                            

            // The looked-at block skips the landscape and range checks because it was already
            // checked above.
            if (curBlock != m_CurrentLookBlock)
            {
                ELandscapeType landscapeType = curBlock.GetBlockLandscapeType();
                if (landscapeType == ELandscapeType.NONE)
                {
                    continue;
                }
                strType = DisasterManager.Instance.TranslateStrToCamel(landscapeType.ToString());
                // A positive value means this disaster can spread onto this landscape type.
                int bCanSpread = (int)sequenceData.GetType().GetProperty(strType).GetValue(sequenceData, null);
                if (bCanSpread <= 0)
                {
                    continue;
                }
                // Range check: a block at ring 3 is kept when the maximum range is 3 and dropped
                // when it is 2. City-link hops also raise the ring.
                int nMaxSpread = DisasterManager.Instance.GetDisasterSpreadRange((EDisasterType)sequenceData.Id);
                if (nMaxSpread < nSpread)
                { // 据传播圈太远
                    continue;
                }
            }
            // Only blocks that pass every check are added and then expanded; skipped blocks spread
            // nothing further.
            AddSpreadBlock(curBlock, nSpread, nDisasterType);


            //2.源头检查并传播
            //饥饿
            if(curBlock.GetBlockLandscapeType() == ELandscapeType.CROPS)
            {
                // Crops with a famine source pull that source block in at the next ring as FAMINE.
                // It is added directly and not queued, so nothing spreads on from it.
                var blockListStatic = StaticDataManager.Instance.Get<BlockListStatic>(curBlock.blockId);
                if (null != blockListStatic)
                {
                    if (blockListStatic.FamineSource > 0)
                    {
                        Block sourceBlock = null;
                        if (WorldManager.Instance.GetBlockDictionary().TryGetValue(blockListStatic.FamineSource, out sourceBlock))
                        {
                            AddSpreadBlock(sourceBlock, nSpread + 1, (int)EDisasterType.FAMINE);
                        }
                    }
                }
            }

            // 飓风与移民
            if(curBlock.GetBlockLandscapeType() == ELandscapeType.SEA && nDisasterType == (int)EDisasterType.HURRICANE)
            {
                // For a hurricane over a sea block with a track entry, the first block id of the
                // first list in each track entry is added at the next ring. The track's travel
                // time is taken off the lifetime used for the damage estimate.
                var disasterTrackInfo = DisasterManager.Instance.GetDisasterTrackDictionary();
                if(disasterTrackInfo.ContainsKey(curBlock.blockId))
                {
                    var disasterTrack = disasterTrackInfo[curBlock.blockId];

                    foreach(var travelTimeToBlockIdsListPair in disasterTrack.trackBlockIds)
                    {
                        int nBlockId = travelTimeToBlockIdsListPair.Value[0][0];
                        Block nextBlock = null;
                        if (WorldManager.Instance.GetBlockDictionary().TryGetValue(nBlockId, out nextBlock))
                        {
                            AddSpreadBlock(nextBlock, nSpread + 1, (int)EDisasterType.HURRICANE, disasterTrack.TravelTime);

                        }
                    }
                }
            }

            // 城市之间联动
            //地点的earthquack海啸
            if (item.isCityLink)
            {
                // Cities linked to this block's city are queued at the next ring with neighbour
                // spread off and city linking on. A link can therefore jump and chain to further
                // cities, but it never floods around the target block.
                int nCityId = curBlock.GetCityIdOnBlock();
                if (nCityId > 0)
                {
                    List<CityLinkTableStatic> linkedSources = StaticDataManager.GetInstance().Filter< CityLinkTableStatic>(obj =>
                    {
                        return obj.CityId == nCityId;
                    });

                    for (int i = 0; i < linkedSources.Count; i++)
                    {
                        // 将传播的城市加入队列进下一轮规则
                        SourceNode node = WorldManager.Instance.GetSourceNode(linkedSources[i].LinkCityId);
                        if (null == node)
                        {
                            continue;
                        }
                        // 闭集去重
                        if (openSet.Contains(node.BelongBlock))
                        {
                            continue;
                        }
                        Block belongBlock = WorldManager.Instance.GetBlockDictionary()[node.BelongBlock];

                        queue.Enqueue(new BlockSpread(belongBlock, nSpread + 1, false, true));
                    }
                }
            }

            // 领地随走随传
            if (item.isNeighbour)
            {
                // Neighbours are queued with neighbour spread on and city linking off, so the
                // flood grows ring by ring but never follows a city link from a reached neighbour.
                List<int> neighBours = curBlock.GetNeighbourBlockIdList();
                for (int i = 0; i < neighBours.Count; i++)
                {
                    if (openSet.Contains(neighBours[i]))
                    {
                        continue;
                    }
                    // The indexer throws for a neighbour id that is not in the block dictionary.
                    Block neighBourBlock = WorldManager.Instance.GetBlockDictionary()[neighBours[i]];

                    queue.Enqueue(new BlockSpread(neighBourBlock, nSpread + 1, true, false));
                }
            }

        }
        // 闪烁动画
        m_SpreadAnimationCoroutine = StartCoroutine(SpreadAnimate_Coroutine());
    }

    /// <summary>
    /// Queue entry for the spread search: the block, its ring distance from the looked-at block,
    /// and which kinds of link it may follow.
    /// </summary>
    public struct BlockSpread
    {
        public Block block;
        public int spread;
        public bool isNeighbour;
        public bool isCityLink;
        public BlockSpread(Block block, int spread, bool isNeighbour, bool isCityLink)
        {
            this.block = block;
            this.spread = spread;
            this.isNeighbour = isNeighbour;
            this.isCityLink = isCityLink;
        }
    }
    /// <summary>
    /// 选择Gameobj
    /// </summary>
    void SelectBlock()
    {
        // A miss returns without calling SetLookAtBlock, so the preview stays while the centre
        // points at empty space.
        m_HighLightRay = m_EarthCamera.ViewportPointToRay(s_ray_viewPos);
        RaycastHit hitInfo;
        if (!Physics.Raycast(m_HighLightRay, out hitInfo))
        {
            // 未击中
            return;
        }
        var collider = hitInfo.collider;
        // A hit collider with no Block gives null, which clears the preview.
        Block resultBlock = collider.GetComponent<Block>();
        SetLookAtBlock(resultBlock);

    }
    /// <summary>
    /// Picking and the HUD temperature update run every frame while the component is active.
    /// </summary>
    void Update()
    {
        SelectBlock();
        Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        hudPanel.OnDisasterPrecastOpen(m_fDisasterTemperature);
        hudPanel.OnUpdateDisasterPrecastTemperatureBar();
    }

    /// <summary>
    /// 闪烁动画
    /// </summary>
    /// <returns>The animate coroutine.</returns>
    IEnumerator SpreadAnimate_Coroutine()
    {
        // Each cycle lights the rings one at a time in the dictionary's order. A ring ramps up,
        // and after blendTime it holds at level 2, or at the saved peak for the looked-at block.
        // Earlier rings stay lit, so the highlight grows outward.
        while (true)
        {
            foreach (var pair in m_BlockOrganizedBySpread)
            {
                HashSet<Block> blocks = pair.Value;
                foreach (Block block in blocks)
                {
                    if (block == m_CurrentLookBlock)
                    {
                        block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, cache_color_landcape_max);
                    }
                    else
                    {
                        block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level2);
                    }
                    block.ResetShaderShinningStartTime();
                }
                yield return new WaitForSeconds(WorldManager.Instance.color_landcape_blendTime);

                foreach (Block block in blocks)
                {
                    if ( block == m_CurrentLookBlock)
                    {
                        block.SetShaderAlphaMinAndMax(cache_color_landcape_max, cache_color_landcape_max);
                    }
                    else
                    {
                        block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level2, WorldManager.Instance.color_landcape_level2);
                    }
                    block.ResetShaderShinningStartTime();
                }
            }
            // After all rings, every block pulses once together from half-phase and then drops
            // flat to level 1. One cycle takes rings × blendTime + blendTime + 2 × spread_speed;
            // for example, 3 rings, blend 0.5 and speed 1 give 1.5 + 0.5 + 2 = 4 seconds.
            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_spread_speed);
            foreach (Block block in m_AllSpreadBlocks)
            {
                if (block == m_CurrentLookBlock)
                {
                    block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, cache_color_landcape_max);

                }
                else
                {
                    block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level2);
                }

                block.SetShaderShinningStartTimeToHalf();
            }

            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_blendTime);
            foreach (Block block in m_AllSpreadBlocks)
            {
                block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level1);
                block.ResetShaderShinningStartTime();
            }
            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_spread_speed);
        }
        
    }

    /// <summary>
    /// Unity does not call this; the owner must. Without it the level-3 alpha stays lowered and the
    /// key-block highlight, HUD precast state and money-pack renderers stay as Start left them.
    /// </summary>
    public void DestroyManual()
    {
        ResetAll();
        WorldManager.Instance.color_landcape_level3 = cache_color_landcape_max;
        DisasterManager.Instance.HighlightKeyBlock(false);
        Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        hudPanel.OnDisasterPrecastClose();
        foreach (var pair in WorldManager.Instance.GetRegionDictionary())
        {
            if (null != pair.Value.moneyPackVFX)
            {
                pair.Value.moneyPackVFX.EnableMeshRenderer();
            }
            if (null != pair.Value.moneyPackRing)
            {
                pair.Value.moneyPackRing.EnableMeshRenderer();
            }
        }
    }
}
