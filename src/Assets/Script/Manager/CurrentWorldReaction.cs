/*
 * Gathers the effects of world reactions into tables of modifiers, some per ability and some
 * global, and applies other effects at once: it changes dark force points, the pollution of learnt
 * abilities, region combo profit, shelters and regional carbon reduction. UpdateReaction is the
 * entry point and picks its work by reaction type. Most ability tables only grow by summing, and
 * an entry appears the first time a nonzero change arrives. Serialize writes the dictionaries as
 * lists of key/value maps under numeric string keys, and Deserialize reads them back with Add. So
 * Deserialize expects empty dictionaries, such as those of a new instance, or it throws on a
 * duplicate key.
 */
using Assets.Script.Data;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class CurrentWorldReaction
    {
        // 群眾舉報的收益減少
        public Dictionary<int, short> abilityProfitModifierDic = new Dictionary<int, short>();
        /// <summary>
        /// Price modifiers per ability id, summed from every reaction that lists the ability.
        /// </summary>
        public Dictionary<int, short> abilityPriceModifierDic = new Dictionary<int, short>();
        /// <summary>
        /// Carbon modifiers per ability id, summed as floats.
        /// </summary>
        public Dictionary<int, float> abilityCarbonModifierDic = new Dictionary<int, float>();
        /// <summary>
        /// Awareness modifiers per ability id, filled in the same add-or-create way as the other
        /// ability tables.
        /// </summary>
        public Dictionary<int, float> abilityAwarenessModifierDic = new Dictionary<int, float>();
        //收益變化浮動百分比
        public Dictionary<int, float> abilityProfitPercentDic = new Dictionary<int, float>();
        /// <summary>
        /// Price percentages per ability id, summed like the profit percentages.
        /// </summary>
        public Dictionary<int, float> abilityPricePercentDic = new Dictionary<int, float>();

        //碳排減少情形
        public Dictionary<int, float> carbonReducePercentDic = new Dictionary<int, float>();

        /// <summary>
        /// Totals per modifier type across all reactions. An entry is created even when the
        /// incoming value is 0.
        /// </summary>
        public Dictionary<WorldReactionModifiedType, float> globalModifierDic = new Dictionary<WorldReactionModifiedType, float>();

        /// <summary>
        /// Entries are only ever set to true; nothing here sets them back to false or removes them.
        /// </summary>
        public Dictionary<int, bool> banAbilityDic = new Dictionary<int, bool>();

        /// <summary>
        /// Saved by Serialize, and emptied and refilled by Deserialize.
        /// </summary>
        public List<int> requireAbilities = new List<int>();
        public List<int> requireConditionAbilities = new List<int>();

        /// <summary>
        /// These four counters are saved and loaded, but UpdateReaction does not change them.
        /// </summary>
        public int governmentActionTimes;
        public int copTimes;
        public int regionRequirementTimes;
        public int shelterBuildTimes;
        
        /// <summary>
        /// Entry point. The four modifier types share one path, while region requirements, shelters
        /// and COP_SCENARIO3 each have their own. Any other type does nothing.
        /// </summary>
        public void UpdateReaction(WorldReactionData data)
        {
            switch (data.type)
            {
                case WorldReactionType.COP_VOTE:
                case WorldReactionType.GOVERNMENT_ACTION:
                case WorldReactionType.MODIFIED_SECRETLY:
                case WorldReactionType.MODIFIED_ABOVE_BOARD:
                    // Each listed ability is merged into every table the same way: an existing
                    // entry adds the new value, and a missing entry is created only if the value
                    // is nonzero. Example: profit entry 5 plus modifier -3 gives 2. A later +0
                    // leaves no new entry, and an entry summed back to 0 stays in the table.
                    for (int i = 0; i < data.modifyAblities.Count; i++)
                    {
                        int skillid = data.modifyAblities[i];
                        if (abilityProfitModifierDic.ContainsKey(skillid))
                        {
                            // The short sum is narrowed back to short without a check, so it wraps
                            // past 32767, and 32767 + 1 becomes -32768.
                            abilityProfitModifierDic[skillid] += data.profitModifier;
                        }
                        else if (data.profitModifier != 0)
                        {
                            abilityProfitModifierDic[skillid] = data.profitModifier;
                        }
                        if (abilityPriceModifierDic.ContainsKey(skillid))
                        {
                            abilityPriceModifierDic[skillid] += data.priceModifier;
                        }
                        else if (data.priceModifier != 0)
                        {
                            abilityPriceModifierDic[skillid] = data.priceModifier;
                        }
                        if (abilityCarbonModifierDic.ContainsKey(skillid))
                        {
                            abilityCarbonModifierDic[skillid] += data.carbonModifier;
                        }
                        else if (data.carbonModifier != 0f)
                        {
                            abilityCarbonModifierDic[skillid] = data.carbonModifier;
                        }
                        if (abilityAwarenessModifierDic.ContainsKey(skillid))
                        {
                            abilityAwarenessModifierDic[skillid] += data.awarenessModifier;
                        }
                        else if (data.awarenessModifier != 0f)
                        {
                            abilityAwarenessModifierDic[skillid] = data.awarenessModifier;
                        }
                        if (abilityProfitPercentDic.ContainsKey(skillid))
                        {
                            abilityProfitPercentDic[skillid] += data.profitPercent;
                        }
                        else if (data.profitPercent != 0f)
                        {
                            abilityProfitPercentDic[skillid] = data.profitPercent;
                        }
                        if (abilityPricePercentDic.ContainsKey(skillid))
                        {
                            abilityPricePercentDic[skillid] += data.pricePercent;
                        }
                        else if (data.pricePercent != 0f)
                        {
                            abilityPricePercentDic[skillid] = data.pricePercent;
                        }
                        // Only a flag of exactly 1 bans the ability; any other value leaves the
                        // table as it is.
                        if (data.banFlag == 1)
                        {
                            banAbilityDic[skillid] = true;
                        }
                    }

                    // Global modifiers are summed per type and are not filtered for zero, unlike
                    // the ability tables.
                    foreach(var kvp in data.globalModifier)
                    {
                        if (globalModifierDic.ContainsKey(kvp.Key))
                        {
                            globalModifierDic[kvp.Key] += kvp.Value;
                        }
                        else
                        {
                            globalModifierDic[kvp.Key] = kvp.Value;
                        }
                    }

                    // A loss larger than the current points is cut to minus the points. Example:
                    // with 30 points, -50 becomes -30, so what is passed on never takes more than
                    // the player holds. The cut value is also written back into data.
                    if(data.totalProfitModifier != 0f)
                    {
                        if(data.totalProfitModifier < 0 && data.totalProfitModifier < -DarkForceManager.Instance.DarkForcePoints)
                        {
                            data.totalProfitModifier = -DarkForceManager.Instance.DarkForcePoints;
                        }
                        // Runs after the cut, so the coin effect on the holding city's node shows
                        // the same amount that goes to IncreaseDFP.
                        WorldManager.Instance.GetSourceNode(data.holdCityId).PlayGetCoint(data.totalProfitModifier);
                        DarkForceManager.Instance.IncreaseDFP(data.totalProfitModifier);
                    }
                    break;
                case WorldReactionType.REGION_REQUIREMENT:
                    // Only abilities the player has learnt are affected. The ability is fetched
                    // from AbilityDictionary by id before the learnt check, so each id in the list
                    // is looked up there first.
                    for (int i = 0; i < data.modifyAblities.Count; i++)
                    {
                        Assets.Script.Data.LearntAbility ability = AbilityManager.Instance.AbilityDictionary[data.modifyAblities[i]];
                        if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                        {
                            // Pollution is changed on the learnt product or import/export entry
                            // stored under the ability's region id. Other skill types change no
                            // pollution here, but they can still add combo profit below.
                            if(AbilityManager.Instance.AbilityDictionary[ability.ID].skillType == SkillType.PRODUCT)
                            {
                                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.belongRegionId))
                                {
                                    // Adds the base value scaled by the ability's own carbon
                                    // modifier and the reaction's multiplier. Example: base 10,
                                    // carbonModify 0.2 and carbonModifier 0.5 give 10 × 1.2 × 0.5
                                    // = 6.
                                    AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].pollutionIncrease
                                        += ability.pollutionIncrease * (1 + ability.carbonModify) * data.carbonModifier;
                                    AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier
                                        += ability.pollutionPopulationModifier * (1 + ability.carbonModify) * data.carbonModifier;
                                }
                            }
                            else if(AbilityManager.Instance.AbilityDictionary[ability.ID].skillType == SkillType.IMPORT_EXPORT)
                            {
                                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.belongRegionId))
                                {
                                    AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].pollutionIncrease
                                        += ability.pollutionIncrease * (1 + ability.carbonModify) * data.carbonModifier;
                                    AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].pollutionPopulationModifier
                                        += ability.pollutionPopulationModifier * (1 + ability.carbonModify) * data.carbonModifier;
                                }
                            }
                            // Looked up once for each learnt ability, so a positive profit
                            // modifier is added to the affected region's combo list once per
                            // learnt ability, cut to an int.
                            Region region = WorldManager.Instance.GetRegionDictionary()[data.affectRegionId];
                            //加入連鎖收益
                            if(data.profitModifier > 0)
                            {
                                region.comboProfitList.Add((int)data.profitModifier);
                            }
                        }
                    }
                    // The same cut of a loss to the current points as in the modifier branch, then
                    // the coin effect and the point change.
                    if (data.totalProfitModifier != 0f)
                    {
                        if(data.totalProfitModifier < 0 && data.totalProfitModifier < -DarkForceManager.Instance.DarkForcePoints)
                        {
                            data.totalProfitModifier = -DarkForceManager.Instance.DarkForcePoints;
                        }
                        WorldManager.Instance.GetSourceNode(data.holdCityId).PlayGetCoint(data.totalProfitModifier);
                        DarkForceManager.Instance.IncreaseDFP(data.totalProfitModifier);
                    }
                    break;
                case WorldReactionType.BUILD_SHELTER:
                    // A region id that is not found only logs a warning, and no news item is
                    // added.
                    Region shelterRegion = WorldManager.Instance.TryGetRegionByRegionId(data.shelterRegionId);
                    if (shelterRegion != null)
                    {
                        shelterRegion.BuildShelterInCities();
                        NewsList.Instance.AddNewsListItem(NewsListType.BUILD_SHELTER, data.shelterRegionId);
                    }
                    else
                    {
                        Debug.LogWarning("Can't find the region of " + data.shelterRegionId);
                    }
                    break;
                case WorldReactionType.COP_SCENARIO3:
                    // Reductions per region id are summed. The first value creates the entry even
                    // when it is 0.
                    if (!carbonReducePercentDic.ContainsKey(data.reduceCarbonRegionId))
                    {
                        carbonReducePercentDic.Add(data.reduceCarbonRegionId, data.reduceRegionCarbonIncrease);
                    }
                    else
                    {
                        carbonReducePercentDic[data.reduceCarbonRegionId] += data.reduceRegionCarbonIncrease;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each item's number, as a string, is its key in the saved data, so adding an item in the
        /// middle or reordering the list changes the keys that saved games were written with.
        /// </summary>
        private enum SaveLoadItem : int
        {
            ABILITYPROFITMODIFIERDIC = 0,
            ABILITYPROFITPERCENTDIC,
            ABILITYPRICEMODIFIERDIC,
            ABILITYPRICEPERCENTDIC,
            ABILITYCARBONMODIFIERDIC,
            ABILITYAWARENESSMODIFIERDIC,
            GLOBALMODIFIERDIC,
            BANABILITYDIC,
            GOVERNMENTACTIONTIMES,
            COPTIMES,
            REGIONREQUIREMENTTIMES,
            SHELTERBUILDTIMES,
            REQUIREABILITIES
        }

        /// <summary>
        /// Turns an item into its numeric key, so REQUIREABILITIES gives "12" and
        /// ABILITYPROFITMODIFIERDIC gives "0".
        /// </summary>
        string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Each dictionary becomes a list of small maps with "k" and "v" entries, so keys that are
        /// not strings can be stored. The counters and the requireAbilities list are stored
        /// directly.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            List<object> list = new List<object>();
            foreach (KeyValuePair<int, short> entry in abilityProfitModifierDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYPROFITMODIFIERDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, float> entry in abilityProfitPercentDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYPROFITPERCENTDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, short> entry in abilityPriceModifierDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYPRICEMODIFIERDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, float> entry in abilityPricePercentDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYPRICEPERCENTDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, float> entry in abilityCarbonModifierDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYCARBONMODIFIERDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, float> entry in abilityAwarenessModifierDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.ABILITYAWARENESSMODIFIERDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<WorldReactionModifiedType, float> entry in globalModifierDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                // The enum key is stored as its int, and Deserialize casts it back.
                tmpDic["k"] = (int)entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.GLOBALMODIFIERDIC)] = list;

            list = new List<object>();
            foreach (KeyValuePair<int, bool> entry in banAbilityDic)
            {
                Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                tmpDic["k"] = entry.Key;
                tmpDic["v"] = entry.Value;
                list.Add(tmpDic);
            }
            dic[T(SaveLoadItem.BANABILITYDIC)] = list;

            dic[T(SaveLoadItem.GOVERNMENTACTIONTIMES)] = this.governmentActionTimes;
            dic[T(SaveLoadItem.COPTIMES)] = this.copTimes;
            dic[T(SaveLoadItem.REGIONREQUIREMENTTIMES)] = this.regionRequirementTimes;
            dic[T(SaveLoadItem.SHELTERBUILDTIMES)] = this.shelterBuildTimes;

            // The list object itself is placed in the result, not a copy made here.
            dic[T(SaveLoadItem.REQUIREABILITIES)] = this.requireAbilities;
            
            return dic;
        }

        /// <summary>
        /// The stored values are read with Convert, which accepts any boxed numeric type, so
        /// numbers that come back as long or double still convert. Convert.ToInt16 throws
        /// OverflowException on a value outside the short range.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            List<object> list = data[T(SaveLoadItem.ABILITYPROFITMODIFIERDIC)] as List<object>;
            // A section that is missing or is not a List<object> gives null, and then the loop
            // body never runs.
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                // Add throws ArgumentException if the key is already there, so the dictionaries
                // must be empty before loading.
                abilityProfitModifierDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToInt16(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.ABILITYPROFITPERCENTDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                abilityProfitPercentDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToSingle(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.ABILITYPRICEMODIFIERDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                abilityPriceModifierDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToInt16(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.ABILITYPRICEPERCENTDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                abilityPricePercentDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToSingle(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.ABILITYCARBONMODIFIERDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                abilityCarbonModifierDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToSingle(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.ABILITYAWARENESSMODIFIERDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                abilityAwarenessModifierDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToSingle(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.GLOBALMODIFIERDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                // Any stored int is cast to the enum, including numbers that match no named value.
                globalModifierDic.Add((WorldReactionModifiedType)Convert.ToInt32(tmpDic["k"]), Convert.ToSingle(tmpDic["v"]));
            }

            list = data[T(SaveLoadItem.BANABILITYDIC)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                Dictionary<string, object> tmpDic = list[i] as Dictionary<string, object>;
                banAbilityDic.Add(Convert.ToInt32(tmpDic["k"]), Convert.ToBoolean(tmpDic["v"]));
            }

            // Cleared first, so the loaded list replaces the current one instead of adding to it,
            // unlike the dictionaries above.
            requireAbilities.Clear();
            list = data[T(SaveLoadItem.REQUIREABILITIES)] as List<object>;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                requireAbilities.Add(Convert.ToInt32(list[i]));
            }

            // Convert.ToInt32 returns 0 for a null value.
            governmentActionTimes = Convert.ToInt32(data[T(SaveLoadItem.GOVERNMENTACTIONTIMES)]);
            copTimes = Convert.ToInt32(data[T(SaveLoadItem.COPTIMES)]);
            regionRequirementTimes = Convert.ToInt32(data[T(SaveLoadItem.REGIONREQUIREMENTTIMES)]);
            shelterBuildTimes = Convert.ToInt32(data[T(SaveLoadItem.SHELTERBUILDTIMES)]);

        }
    }

}
