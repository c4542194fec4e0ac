/*
 * Tracks world reaction events from the static reaction table. Initialize groups every table row
 * into per-type lists and then clears runtime state. UpdatePerPeriod advances each active reaction
 * and retires the completed ones, recording their ids as used. It feeds each outcome into
 * WorldManager counters and, when a per-type counter in currentWorldReaction reads exactly 1, into
 * a headline at the front of NewsManager's panel news list. Serialize and Deserialize save and
 * restore the active reactions, the used ids and the statistics under keys built from the
 * SaveLoadItem ordinals. Deserialize appends to the lists rather than replacing them.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 世界反應管理器
    /// 處理世界事件的進行和完成
    /// 包括政府行為、地區需求、避難所建設等
    /// </summary>
    public class WorldReactionManager : ISerializableData
    {
        /// <summary>
        /// Only the numeric value of each member is stored (see T), so reordering or inserting
        /// members changes which key each piece of save data is written to and read from.
        /// </summary>
        private enum SaveLoadItem
        {
            ACTIVEREACTIONLIST, USEDREACTIONLIST, CURRENTWORLDREACTION
        }

        /// <summary>
        /// 反應類型到反應數據列表的映射字典
        /// 按反應類型分類存儲可用的反應事件
        /// </summary>
        public Dictionary<int, List<WorldReactionData>> reactionDictionaryByType =
            new Dictionary<int, List<WorldReactionData>>();

        /// <summary>
        /// 當前活躍的反應事件列表
        /// 包含所有正在進行中的世界反應
        /// </summary>
        public List<WorldReactionData> activeReactionList = new List<WorldReactionData>();

        /// <summary>
        /// 已使用的反應ID列表
        /// </summary>
        public List<int> usedReactionList = new List<int>();

        /// <summary>
        /// 當前世界反應統計
        /// 記錄各類型反應的觸發次數和狀態
        /// </summary>
        public CurrentWorldReaction currentWorldReaction = new CurrentWorldReaction();
        
        /// <summary>
        /// 初始化世界反應管理器
        /// 從靜態數據表載入所有可用的反應事件並建立索引
        /// </summary>
        public void Initialize()
        {
            // The always-true predicate takes every row of the static reaction table.
            var allReactionData = StaticDataManager.Instance.Filter<WorldReactionTableStatic>(obj => true);
            for (int i = 0, imax = allReactionData.Count; i < imax; i++)
            {
                WorldReactionTableStatic reactionTableStatic = allReactionData[i];
                WorldReactionData worldReactionData = new WorldReactionData();
                // Each row becomes its own WorldReactionData whose static properties are
                // initialized from that row.
                worldReactionData.initializeStaticProperty(reactionTableStatic);
                // Lists are created per WorldReactionType value only when a row of that type
                // appears, so a type with no rows has no key at all and lookups for it must use
                // ContainsKey or TryGetValue.
                if (!reactionDictionaryByType.ContainsKey(reactionTableStatic.WorldReactionType))
                {
                    reactionDictionaryByType[reactionTableStatic.WorldReactionType] = new List<WorldReactionData>();
                }
                reactionDictionaryByType[reactionTableStatic.WorldReactionType].Add(worldReactionData);
            }

            // Reset clears only runtime state; the type index built above is not touched by Reset,
            // and calling Initialize again appends to it.
            Reset();
        }

        /// <summary>
        /// 重置世界反應管理器
        /// 清空所有活躍反應和統計數據
        /// </summary>
        public void Reset()
        {
            // The statistics object is replaced rather than cleared, so any holder of the old
            // instance keeps its old values.
            currentWorldReaction = new CurrentWorldReaction();
            activeReactionList.Clear();
            usedReactionList.Clear();
        }

        /// <summary>
        /// 週期性更新世界反應狀態
        /// 檢查活躍反應的進度並處理完成的反應
        /// </summary>
        public void UpdatePerPeriod()
        {
            // Reactions do not advance at all while a WorldManager sequence is running; they pick
            // up from the same state in a later period.
            if (WorldManager.Instance.IsSequenceStart) return;

            // Walking backwards keeps the indices of unvisited entries valid when a completed
            // reaction is removed from the list mid-loop.
            for (int i = activeReactionList.Count - 1; i >= 0; i--)
            {
                WorldReactionData reaction = activeReactionList[i];
                // Progress is advanced before the completion check, so a reaction can complete in
                // the same period as its last update.
                reaction.UpdatePerPeriod();
                if (reaction.CheckComplete())
                {
                    // Completion is final whatever the result: the Id is recorded as used and the
                    // reaction leaves the active list.
                    usedReactionList.Add(reaction.Id);
                    activeReactionList.Remove(reaction);

                    // Any result other than SUCCESS goes to the failure branch below.
                    if (reaction.result == WorldReactionData.ResultType.SUCCESS)
                    {
                        // UpdateReaction runs only for successes and before the counter checks
                        // below, so those checks see the statistics after this reaction has been
                        // applied.
                        currentWorldReaction.UpdateReaction(reaction);
                        
                        switch (reaction.type)
                        {
                            case WorldReactionType.COP_VOTE:
                                // A successful COP vote counts toward the total Earth actions but
                                // not toward failures.
                                WorldManager.Instance.EarthActionTotalTimes++;
                                // The headline is posted only when the counter reads exactly 1;
                                // bumping it to 2 straight away means that value cannot post a
                                // second headline.
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    currentWorldReaction.copTimes++;

                                    NewsPopup topNews = new NewsPopup();
                                    // Every headline built in this method uses ID 0, MUST_SHOW
                                    // priority, affectWorldType "0", lastTime 10 and delayTime 0;
                                    // the reaction type and result decide only the texts, object
                                    // names, picture, host expression and panelStyle.
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    topNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.objNames = new List<string>();
                                    // For a COP vote the group name is the only object name.
                                    topNews.objNames.Add(reaction.locGroupName);
                                    topNews.imgIndex = reaction.pictureComplete;
                                    topNews.hostExpression = reaction.hostExpressionComplete;
                                    topNews.panelStyle = 1;
                                    // Inserting at index 0 puts this headline ahead of every news
                                    // item already queued in the panel list.
                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            // Same flow as COP_VOTE, except that the headline names the
                            // carbon-reduction region instead of the group.
                            case WorldReactionType.COP_SCENARIO3:
                                WorldManager.Instance.EarthActionTotalTimes++;
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    currentWorldReaction.copTimes++;
                                    

                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    topNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.objNames = new List<string>();
                                    // A region id of 0 or below adds no name, leaving objNames
                                    // empty.
                                    if (reaction.reduceCarbonRegionId > 0)
                                    {
                                        // The region is passed as an abbreviation key, e.g. region
                                        // id 3 gives "LOC_UI_Ability_Tab_Abbr_3".
                                        topNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.reduceCarbonRegionId);
                                    }

                                    topNews.imgIndex = reaction.pictureComplete;
                                    topNews.hostExpression = reaction.hostExpressionComplete;
                                    topNews.panelStyle = 1;
                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            case WorldReactionType.GOVERNMENT_ACTION:
                                // Runs on every successful government action, independent of the
                                // counter check below.
                                reaction.AddGAToTopNews();
                                WorldManager.Instance.EarthActionTotalTimes++;
                                if (currentWorldReaction.governmentActionTimes == 1)
                                {
                                    currentWorldReaction.governmentActionTimes++;
                                    
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    topNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.objNames = new List<string>();
                                    // Two names in order: the affected region's abbreviation key,
                                    // then the group name.
                                    topNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                    topNews.objNames.Add(reaction.locGroupName);
                                    topNews.imgIndex = reaction.pictureComplete;
                                    topNews.hostExpression = reaction.hostExpressionComplete;
                                    topNews.panelStyle = 1;
                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            case WorldReactionType.REGION_REQUIREMENT:
                                // Region requirements are tallied in RRTime and do not count as
                                // Earth actions.
                                WorldManager.Instance.RRTime++;
                                if (currentWorldReaction.regionRequirementTimes == 1)
                                {
                                    currentWorldReaction.regionRequirementTimes++;
                                    
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    topNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.objNames = new List<string>();
                                    topNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                    topNews.objNames.Add(reaction.locGroupName);
                                    topNews.imgIndex = reaction.pictureComplete;
                                    topNews.hostExpression = reaction.hostExpressionComplete;
                                    // Unlike the other success headlines, this one uses panelStyle
                                    // 0.
                                    topNews.panelStyle = 0;
                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            case WorldReactionType.BUILD_SHELTER:
                                WorldManager.Instance.EarthActionTotalTimes++;
                                if (currentWorldReaction.shelterBuildTimes == 1)
                                {
                                    currentWorldReaction.shelterBuildTimes++;
                                    // The region is looked up by shelterRegionId, and its
                                    // NewShelterCityList is only read here; the success branch
                                    // leaves the list as it is.
                                    var regionData = WorldManager.Instance.TryGetRegionByRegionId(reaction.shelterRegionId);
                                    string shelterCities = string.Empty;
                                    // Joins unlocalized city keys with ", ": for cities 3 and 7
                                    // this gives "LOC_City_3, LOC_City_7", and an empty list gives
                                    // an empty string.
                                    for (int j = 0; j < regionData.NewShelterCityList.Count; j++)
                                    {
                                        if (j != 0) shelterCities += ", ";
                                        shelterCities += "LOC_City_"+regionData.NewShelterCityList[j];
                                    }
                                    
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    topNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.objNames = new List<string>();
                                    topNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.shelterRegionId);
                                    // The whole joined city string goes in as one object name,
                                    // after the region key.
                                    topNews.objNames.Add(shelterCities);
                                    topNews.imgIndex = reaction.pictureComplete;
                                    topNews.hostExpression = reaction.hostExpressionComplete;
                                    topNews.panelStyle = 1;
                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                        }
                    }
                    else
                    {
                        // Failures skip UpdateReaction, so this reaction does not change the
                        // counters tested here before the check.
                        switch (reaction.type)
                        {
                            case WorldReactionType.COP_VOTE:
                                WorldManager.Instance.EarthActionTotalTimes++;
                                // A failed Earth action counts in both the total and the failure
                                // tally.
                                WorldManager.Instance.EarthActionFailTimes++;
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    currentWorldReaction.copTimes++;
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.panelStyle = 0;
                                    topNews.objNames = new List<string>();
                                    // The held city's state picks the story. A destroyed city uses
                                    // the Destroy title, content, picture and expression,
                                    // otherwise the Cancel set is used. Both name the city by its
                                    // "LOC_City_" key.
                                    if (WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed())
                                    {
                                        topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleDestroy);
                                        topNews.content =
                                            LocalizationManager.Instance.GetText(reaction.locContentDestroy);
                                        topNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        topNews.imgIndex = reaction.pictureDestroy;
                                        topNews.hostExpression = reaction.hostExpressionDestroy;
                                    }
                                    else
                                    {
                                        topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        topNews.content =
                                            LocalizationManager.Instance.GetText(reaction.locContentCancel);
                                        topNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        topNews.imgIndex = reaction.pictureCancel;
                                        topNews.hostExpression = reaction.hostExpressionCancel;
                                    }

                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            // Mirrors the failed COP_VOTE handling, again keyed on the held city.
                            case WorldReactionType.COP_SCENARIO3:
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    currentWorldReaction.copTimes++;
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.panelStyle = 0;
                                    topNews.objNames = new List<string>();
                                    if (WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed())
                                    {
                                        topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleDestroy);
                                        topNews.content =
                                            LocalizationManager.Instance.GetText(reaction.locContentDestroy);
                                        topNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        topNews.imgIndex = reaction.pictureDestroy;
                                        topNews.hostExpression = reaction.hostExpressionDestroy;
                                    }
                                    else
                                    {
                                        topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        topNews.content =
                                            LocalizationManager.Instance.GetText(reaction.locContentCancel);
                                        topNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        topNews.imgIndex = reaction.pictureCancel;
                                        topNews.hostExpression = reaction.hostExpressionCancel;
                                    }

                                    NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                }

                                break;
                            case WorldReactionType.GOVERNMENT_ACTION:
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;
                                // The counter is bumped to 2 even when the condition below
                                // suppresses the headline.
                                if (currentWorldReaction.governmentActionTimes == 1)
                                {
                                    currentWorldReaction.governmentActionTimes++;
                                    NewsPopup topNews = new NewsPopup();
                                    topNews.ID = 0;
                                    topNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    topNews.tutorialType = TutorialType.NONE;
                                    topNews.affectWorldType = "0";
                                    topNews.lastTime = 10;
                                    topNews.delayTime = 0;
                                    topNews.panelStyle = 0;
                                    topNews.objNames = new List<string>();
                                    // A cancel headline is posted only if the affected region
                                    // still stands and either no city is held (holdCityId 0) or
                                    // the held city is not destroyed; otherwise this failure shows
                                    // no news.
                                    if (!WorldManager.Instance.GetRegionDictionary()[reaction.affectRegionId]
                                            .GetRegionDestroyed() &&
                                        (reaction.holdCityId == 0 ||
                                         !WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed()))
                                    {
                                        topNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        topNews.content =
                                            LocalizationManager.Instance.GetText(reaction.locContentCancel);
                                        topNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                        topNews.objNames.Add(reaction.locGroupName);
                                        topNews.imgIndex = reaction.pictureCancel;
                                        topNews.hostExpression = reaction.hostExpressionCancel;
                                        NewsManager.Instance.PanelNewsList.Insert(0, topNews);
                                    }
                                }

                                break;
                            // A failed region requirement changes no counter and posts nothing.
                            case WorldReactionType.REGION_REQUIREMENT:
                                break;
                            case WorldReactionType.BUILD_SHELTER:
                                // On failure the city names are localized and joined with ", ",
                                // and afterwards the region's NewShelterCityList is emptied; this
                                // branch is the only place in this method that clears it.
                                var regionData = WorldManager.Instance.TryGetRegionByRegionId(reaction.shelterRegionId);
                                string shelterCities = string.Empty;
                                for (int j = 0; j < regionData.NewShelterCityList.Count; j++)
                                {
                                    if (j != 0) shelterCities += ", ";
                                    shelterCities += LocalizationManager.Instance.GetText("LOC_City_" + regionData.NewShelterCityList[j]);
                                }
                                regionData.NewShelterCityList.Clear();
                                
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;
                                // The counter moves from 1 to 2 here without any news being
                                // posted.
                                if (currentWorldReaction.shelterBuildTimes == 1)
                                {
                                    currentWorldReaction.shelterBuildTimes++;
                                }

                                break;
                        }
                    }
                }
            }
        }

        private string T(SaveLoadItem item)
        {
            // Keys are the enum's numeric value as text, e.g. CURRENTWORLDREACTION gives "2".
            return ((int)item).ToString();
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var datas = new Dictionary<string, object>();
            // Each active reaction serializes itself to its own dictionary; the saved list keeps
            // the active list's order.
            var activeReactionDatas = new List<object>();
            for (int i = 0; i < activeReactionList.Count; i++)
            {
                var activeReactionData = activeReactionList[i].Serialize(context);
                activeReactionDatas.Add(activeReactionData);
            }

            // The returned dictionary has exactly three entries, keyed "0", "1" and "2".
            datas[T(SaveLoadItem.ACTIVEREACTIONLIST)] = activeReactionDatas;
            // The live used-id list object is stored in the dictionary by reference.
            datas[T(SaveLoadItem.USEDREACTIONLIST)] = usedReactionList;
            datas[T(SaveLoadItem.CURRENTWORLDREACTION)] = currentWorldReaction.Serialize(context);

            return datas;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // A value that is not a List<object> gives null and loads no active reactions; loaded
            // items are appended to whatever the list already holds, so it is expected to be
            // empty, e.g. after Reset.
            var activeReactionDatas = data[T(SaveLoadItem.ACTIVEREACTIONLIST)] as List<object>;
            for (int i = 0; activeReactionDatas != null && i < activeReactionDatas.Count; i++)
            {
                // Each saved item gets a new WorldReactionData filled only from its save data;
                // initializeStaticProperty is not called here.
                WorldReactionData activeReactionData = new WorldReactionData();
                var activeReactionItemDatas = new CWDictionary<string, object>(
                    activeReactionDatas[i] as Dictionary<string, object>);
                activeReactionData.Deserialize(context, activeReactionItemDatas);
                activeReactionList.Add(activeReactionData);
            }

            var usedReactionDatas = data[T(SaveLoadItem.USEDREACTIONLIST)] as List<object>;
            for (int i = 0; usedReactionDatas != null && i < usedReactionDatas.Count; i++)
            {
                // Convert.ToInt32 accepts any boxed numeric type, so ids restored as long or
                // double still load.
                usedReactionList.Add(Convert.ToInt32(usedReactionDatas[i]));
            }

            // The statistics are read into the existing currentWorldReaction instance rather than
            // a new one.
            var currentWorldReactionDatas = new CWDictionary<string, object>(data[T(SaveLoadItem.CURRENTWORLDREACTION)] as Dictionary<string, object>);
            currentWorldReaction.Deserialize(context, currentWorldReactionDatas);
        }
    }
}
