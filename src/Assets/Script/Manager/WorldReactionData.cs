/*
 * Holds one world reaction's settings and its progress through the turns. Settings come either
 * from a static table row parsed by the table overload of initializeStaticProperty, or from
 * another instance copied field by field. Each turn, UpdatePerPeriod counts down and CheckComplete
 * decides whether the reaction has ended. CheckComplete ends it early when the host city, the
 * affected region or every new shelter city is destroyed; otherwise it defers to GetResult, which
 * judges awareness, votes or learnt abilities and posts news through WorldManager. Only the
 * dynamic state is saved, and Deserialize rebuilds everything else from the table by Id.
 */
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// One reaction instance. Static settings are filled by initializeStaticProperty, while
    /// countdownTurn, holdCityId and result change during play and are the values that get saved.
    /// </summary>
    public class WorldReactionData
    {
        /// <summary>
        /// Outcome of the reaction. It stays NONE until CheckComplete or GetResult assigns SUCCESS
        /// or FAIL.
        /// </summary>
        public enum ResultType
        {
            NONE,
            SUCCESS,
            FAIL
        }

        /// <summary>
        /// Set by CheckComplete on early failure and by GetResult otherwise. For REGION_REQUIREMENT
        /// it can be set on a turn where the reaction has not yet ended.
        /// </summary>
        public WorldReactionData.ResultType result;

        /// <summary>
        /// Table row id. Deserialize uses it to look the static row up again, so it must stay the
        /// key of WorldReactionTableStatic.
        /// </summary>
        public int Id = -1;
        public WorldReactionType type;
        public float totalProfitModifier;
        public float carbonModifier;
        public float awarenessModifier;
        public short profitModifier;
        public short priceModifier;
        public float pricePercent;
        public float profitPercent;
        public int affectRegionId;
        /// <summary>
        /// The table parser stores only GLOBAL_RESEARCH_BUDGET here; other modifier keys go to the
        /// scalar fields above.
        /// </summary>
        public Dictionary<WorldReactionModifiedType, float> globalModifier = new Dictionary<WorldReactionModifiedType, float>();
        /// <summary>
        /// AddCOPPassToTopNews reads a value of 1 as a ban and any other value as a restriction.
        /// </summary>
        public int banFlag;
        /// <summary>
        /// Remaining turns. UpdatePerPeriod lowers it by one, and CheckComplete treats any negative
        /// value as expired.
        /// </summary>
        public int countdownTurn;
        /// <summary>
        /// A percentage on a 0–100 scale. GetResult divides it by 100 before comparing it with a
        /// region's awareness fraction, so 60 means 0.6.
        /// </summary>
        public float completeAwareness;
        public float triggerAwareness;
        /// <summary>
        /// Holds the starting countdown: both initializers copy countdownTurn into it. It is saved
        /// separately so the starting length survives a load.
        /// </summary>
        public int maxCountdown;
        /// <summary>
        /// City hosting the reaction. A value of 0 means no city, and CheckComplete skips the
        /// destroyed-city check in that case. Neither initializer sets it.
        /// </summary>
        public int holdCityId;

        /// <summary>
        /// Ability ids from the table's ability group. REGION_REQUIREMENT checks whether any of
        /// them is learnt, and GOVERNMENT_ACTION succeeds outright when this list is empty.
        /// </summary>
        public List<int> modifyAblities = new List<int>();
        public int hostExpressionStart;
        public int hostExpressionComplete;
        public int hostExpressionDestroy;
        public int hostExpressionCancel;
        public string locTitleStart = string.Empty;
        public string locTitleComplete = string.Empty;
        public string locTitleDestroy = string.Empty;
        public string locTitleCancel = string.Empty;
        public string locContentStart = string.Empty;
        public string locContentComplete = string.Empty;
        public string locContentDestroy = string.Empty;
        public string locContentCancel = string.Empty;
        public string locGroupName = string.Empty;
        public int pictureStart;
        public int pictureStartSmall;
        public int pictureComplete;
        public int pictureCompleteSmall;
        public int pictureDestroy;
        public int pictureCancel;
        public int pictureCancelSmall;
        public int shelterNumber;
        /// <summary>
        /// Region whose new shelter cities and awareness decide a BUILD_SHELTER reaction.
        /// </summary>
        public int shelterRegionId;
        /// <summary>
        /// Filled from either the REDUCE_REGION_INCREASE or the REDUCE_GLOBAL_CARBON modifier key,
        /// whichever appears last in the string.
        /// </summary>
        public float reduceRegionCarbonIncrease;
        public int reduceCarbonRegionId;

        /// <summary>
        /// Leaves every field at its default. One of the initializeStaticProperty overloads must
        /// run before the instance is usable.
        /// </summary>
        public WorldReactionData()
        {
        }

        /// <summary>
        /// Copies static settings from another instance. globalModifier and modifyAblities are
        /// appended to rather than replaced, and Dictionary.Add throws on a key that is already
        /// present, so this needs a fresh instance. holdCityId and result are not copied.
        /// </summary>
        public void initializeStaticProperty(WorldReactionData data)
        {
            Id = data.Id;
            type = data.type;
            totalProfitModifier = data.totalProfitModifier;
            carbonModifier = data.carbonModifier;
            awarenessModifier = data.awarenessModifier;
            profitModifier = data.profitModifier;
            priceModifier = data.priceModifier;
            profitPercent = data.profitPercent;
            pricePercent = data.pricePercent;
            // Adds each entry to this instance's dictionary, so later edits to the source
            // dictionary do not reach this one.
            foreach (var keyValue in data.globalModifier)
                this.globalModifier.Add(keyValue.Key, keyValue.Value);
            banFlag = data.banFlag;
            countdownTurn = data.countdownTurn;
            completeAwareness = data.completeAwareness;
            triggerAwareness = data.triggerAwareness;
            for (int i = 0, count = data.modifyAblities.Count; i < count; i++)
            {
                modifyAblities.Add(data.modifyAblities[i]);
            }
            affectRegionId = data.affectRegionId;

            locTitleStart = data.locTitleStart;
            locTitleComplete = data.locTitleComplete;
            locTitleDestroy = data.locTitleDestroy;
            locTitleCancel = data.locTitleCancel;

            locContentStart = data.locContentStart;
            locContentComplete = data.locContentComplete;
            locContentDestroy = data.locContentDestroy;
            locContentCancel = data.locContentCancel;

            hostExpressionStart = data.hostExpressionStart;
            hostExpressionComplete = data.hostExpressionComplete;
            hostExpressionDestroy = data.hostExpressionDestroy;
            hostExpressionCancel = data.hostExpressionCancel;

            locGroupName = data.locGroupName;

            pictureStart = data.pictureStart;
            pictureStartSmall = data.pictureStartSmall;
            pictureComplete = data.pictureComplete;
            pictureCompleteSmall = data.pictureCompleteSmall;
            pictureDestroy = data.pictureDestroy;
            pictureCancel = data.pictureCancel;
            pictureCancelSmall = data.pictureCancelSmall;
            shelterNumber = data.shelterNumber;
            shelterRegionId = data.shelterRegionId;
            reduceRegionCarbonIncrease = data.reduceRegionCarbonIncrease;
            reduceCarbonRegionId = data.reduceCarbonRegionId;
            // The starting length becomes the copied remaining count, not the source's
            // maxCountdown.
            maxCountdown = countdownTurn;
        }

        /// <summary>
        /// Builds settings from a table row. The type comes from the hundreds band of
        /// WorldReactionType, and modifiers are parsed from a "KEY=value;KEY=value" string.
        /// Abilities, region and group name come from the referenced ability group.
        /// </summary>
        public void initializeStaticProperty(WorldReactionTableStatic table)
        {
            Id = table.Id;
            // A code below 100, or 800 and above, matches no band and leaves the type NONE, which
            // CheckComplete and GetResult handle in their default branches.
            WorldReactionType type = WorldReactionType.NONE;
            var wrt = table.WorldReactionType;
            // Each band of 100 selects one type. For example, code 215 falls in 200–299 and gives
            // GOVERNMENT_ACTION.
            if (wrt >= 100 && wrt < 200) type = WorldReactionType.COP_VOTE;
            else if (wrt >= 200 && wrt < 300) type = WorldReactionType.GOVERNMENT_ACTION;
            else if (wrt >= 300 && wrt < 400) type = WorldReactionType.REGION_REQUIREMENT;
            else if (wrt >= 400 && wrt < 500) type = WorldReactionType.MODIFIED_SECRETLY;
            else if (wrt >= 500 && wrt < 600) type = WorldReactionType.MODIFIED_ABOVE_BOARD;
			else if (wrt >= 600 && wrt < 700) type = WorldReactionType.BUILD_SHELTER;
            else if (wrt >= 700 && wrt < 800) type = WorldReactionType.COP_SCENARIO3;
            this.type = type;
            // The modifier fields are reset before parsing, so keys missing from the string read
            // as zero rather than keeping earlier values. shelterNumber and
            // reduceRegionCarbonIncrease are not reset here.
            totalProfitModifier = 0;
            carbonModifier = 0;
            priceModifier = 0;
            profitModifier = 0;
            awarenessModifier = 0;
            pricePercent = 0;
            profitPercent = 0;
            globalModifier = new Dictionary<WorldReactionModifiedType, float>();
            // An empty or "0" modifier string means the row has no modifiers.
            if (table.Modifier != null && table.Modifier != String.Empty && table.Modifier != "0")
            {
                // Given "TOTAL_PROFIT=1.5;ABILITY_PRICE=3", this yields two pairs, setting
                // totalProfitModifier to 1.5 and priceModifier to 3.
                var modStr = table.Modifier.Split(';');
                for (int i = 0; i < modStr.Length; i++)
                {
                    // Enum.Parse throws on an unknown key name. A piece without '=' has no second
                    // element, so indexing it throws. The float values parse with the invariant
                    // culture.
                    var singleMod = modStr[i].Split('=');
                    var key = (WorldReactionModifiedType)Enum.Parse(typeof(WorldReactionModifiedType), singleMod[0]);
                    switch (key)
                    {
                        case WorldReactionModifiedType.TOTAL_PROFIT:
                            totalProfitModifier = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.ABILITY_CARBON:
                            carbonModifier = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.ABILITY_PRICE:
                            // The short fields parse with short.Parse, so a value with a decimal
                            // point or outside the short range throws.
                            priceModifier = short.Parse(singleMod[1]);
                            break;
                        case WorldReactionModifiedType.ABILITY_PROFIT:
                            profitModifier = short.Parse(singleMod[1]);
                            break;
                        case WorldReactionModifiedType.ABILITY_AWARENESS:
                            awarenessModifier = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.ABILITY_PRICE_PRECENT:
                            pricePercent = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.ABILITY_PROFIT_PRECENT:
                            profitPercent = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.GLOBAL_RESEARCH_BUDGET:
                            // The indexer overwrites a repeated key instead of throwing as Add
                            // would.
                            this.globalModifier[key] = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        case WorldReactionModifiedType.BUILD_SHELTER_NUMBER:
                            this.shelterNumber = short.Parse(singleMod[1]);
                            break;
                        case WorldReactionModifiedType.REDUCE_REGION_INCREASE:
                        case WorldReactionModifiedType.REDUCE_GLOBAL_CARBON:
                            reduceRegionCarbonIncrease = float.Parse(singleMod[1], CultureInfo.InvariantCulture);
                            break;
                        default:
                            break;
                    }
                }
            }
            banFlag = table.BanFlag;
            countdownTurn = table.CountdownTurn;
            completeAwareness = table.CompleteAwareness;
            triggerAwareness = table.TriggerAwareness;
            // Cleared first so that a repeated initialization, as in Deserialize, does not stack
            // ability ids.
            modifyAblities.Clear();
            // Group 0 means no group. In that case affectRegionId and locGroupName keep whatever
            // they held before.
            if (table.ModifyGroup != 0)
            {
                AbilityGroupStatic ser = StaticDataManager.Instance.Get<AbilityGroupStatic>(table.ModifyGroup);
                // ContainAbility is a ';'-separated id list; for example, "12;15" adds 12 and 15.
                // A trailing ';' would produce an empty piece, and int.Parse throws on it.
                var ids = ser.ContainAbility.Split(';');
                for (int i = 0; i < ids.Length; i++)
                {
                    modifyAblities.Add(int.Parse(ids[i]));
                }
                affectRegionId = ser.BelongRegionId;
                this.locGroupName = ser.LocGroupName;
            }

            shelterRegionId = table.ShelterRegionId;

            reduceCarbonRegionId = table.ReduceCarbonRegionId;

            locTitleStart = table.LocTitleStart;
            locTitleComplete = table.LocTitleComplete;
            locTitleDestroy = table.LocTitleDestroy;
            locTitleCancel = table.LocTitleCancel;

            locContentStart = table.LocContentStart;
            locContentComplete = table.LocContentComplete;
            locContentDestroy = table.LocContentDestroy;
            locContentCancel = table.LocContentCancel;

            hostExpressionStart = table.HostExpressionStart;
            hostExpressionComplete = table.HostExpressionComplete;
            hostExpressionDestroy = table.HostExpressionDestroy;
            hostExpressionCancel = table.HostExpressionCancel;

            pictureStart = table.PictureStart;
            pictureStartSmall = table.PictureStartSmall;
            pictureComplete = table.PictureComplete;
            pictureCompleteSmall = table.PictureCompleteSmall;
            pictureDestroy = table.PictureDestroy;
            pictureCancel = table.PictureCancel;
            pictureCancelSmall = table.PictureCancelSmall;
            // The table's countdown is taken as the starting length. Deserialize later overwrites
            // it with the saved value.
            maxCountdown = countdownTurn;
        }

        /// <summary>
        /// Called once per period. With a countdown of 3 the values go 3, 2, 1, 0, -1, so the
        /// reaction expires on the check after the fourth call.
        /// </summary>
        public void UpdatePerPeriod()
        {
            this.countdownTurn--;
        }

        /// <summary>
        /// Posts world news that the host city died. The static city lookup must find the id,
        /// because indexing the first match throws on an empty result.
        /// </summary>
        private void AddCOPCityDieToTopNews(int holdCityId)
        {
            List<RegionCityStatic> regionCityStatic = StaticDataManager.Instance.Filter<RegionCityStatic>((RegionCityStatic obj) => obj.Id == holdCityId);
            // This is a localization key; city 12 gives "LOC_City_12".
            string name = "LOC_City_" + holdCityId.ToString();
            List<string> parameters = new List<string>();
            parameters.Add(name);

            int belongRegion = regionCityStatic[0].BelongRegion;
            WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.D, ENamePosition.MIDDLE, ELocType.COP_RESULT_CITY_DIE, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Posts regional news for a government action. The parameters are the region abbreviation
        /// key and the group name, and a nonzero carbonModifier selects the carbon-reduction text
        /// over the tax text.
        /// </summary>
        public void AddGAToTopNews()
        {
            List<string> parameters = new List<string>();

            int belongRegion = affectRegionId;
            string name = "LOC_UI_Ability_Tab_Abbr_" + belongRegion.ToString();
            parameters.Add(name);
            parameters.Add(locGroupName);
            if (carbonModifier != 0)
            {
                WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.A, ENamePosition.BEHIND, ELocType.POLICY_REDUCE_CARBON, ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
            else
            {
                WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.A, ENamePosition.BEHIND, ELocType.POLICY_ADD_TAX, ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Returns true when the reaction has ended and sets result on the way. Early failure comes
        /// from destroyed cities or regions; otherwise expiry, or an early success for
        /// REGION_REQUIREMENT, goes through GetResult. A false return leaves result unchanged,
        /// except where REGION_REQUIREMENT runs GetResult early.
        /// </summary>
        public bool CheckComplete()
        {
            bool flag = false;
            switch (this.type)
            {
                case WorldReactionType.COP_VOTE:
                case WorldReactionType.COP_SCENARIO3:
                    // A destroyed host city fails the vote at once, even before the countdown runs
                    // out, and posts the city-death news.
                    if (this.holdCityId != 0 && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                        this.AddCOPCityDieToTopNews(this.holdCityId);
                    }
                    else if (this.countdownTurn < 0)
                    {
                        flag = true;
                        this.GetResult();
                    }
                    // Whichever way the vote ended, the COP event is taken off the host city.
                    if (flag)
                    {
                        WorldManager.Instance.RemoveFromCityEvents(CityEventType.COP, this.holdCityId);
                    }
                    break;
                case WorldReactionType.GOVERNMENT_ACTION:
                    // The region lookup indexes the dictionary directly, so a nonzero
                    // affectRegionId that is not a key throws.
                    if (this.affectRegionId != 0 && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    else if (this.holdCityId != 0 && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    else if (this.countdownTurn < 0)
                    {
                        flag = true;
                        this.GetResult();
                    }
                    break;
                // On every way of ending, this reaction's abilities are removed from the current
                // reaction's requireAbilities, so they stop being required. The Contains check
                // guards each Remove, and Remove takes out only one occurrence.
                case WorldReactionType.REGION_REQUIREMENT:
                    if (this.affectRegionId != 0 && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        for (int i = 0; i < this.modifyAblities.Count; i++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[i]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[i]);
                            }
                        }
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    else if (this.holdCityId != 0 && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        for (int i2 = 0; i2 < this.modifyAblities.Count; i2++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[i2]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[i2]);
                            }
                        }
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    else if (this.countdownTurn < 0)
                    {
                        for (int i3 = 0; i3 < this.modifyAblities.Count; i3++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[i3]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[i3]);
                            }
                        }
                        flag = true;
                        this.GetResult();
                    }
                    else
                    {
                        // GetResult here can post the requirement news and set result to FAIL
                        // without ending the reaction; a FAIL set this way is replaced on a later
                        // check.
                        if (this.modifyAblities.Count > 0)
                        {
                            this.GetResult();
                        }
                        if (this.result == WorldReactionData.ResultType.SUCCESS)
                        {
                            for (int i4 = 0; i4 < this.modifyAblities.Count; i4++)
                            {
                                if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[i4]))
                                {
                                    WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[i4]);
                                }
                            }
                            flag = true;
                        }
                    }
                    break;
                // Fails as soon as no entry in the region's new shelter list is a living city.
                // Entries of 0 are skipped, so an empty list or one holding only zeros fails on
                // the first check.
                case WorldReactionType.BUILD_SHELTER:
                    {
                        // The region returned here is used without a null check, so
                        // shelterRegionId must name an existing region.
                        Region region = WorldManager.Instance.TryGetRegionByRegionId(this.shelterRegionId);
                        bool flag2 = true;
                        for (int i5 = 0; i5 < region.NewShelterCityList.Count; i5++)
                        {
                            int num = region.NewShelterCityList[i5];
                            if (num != 0 && !WorldManager.Instance.GetSourceNode(num).GetIsDestroyed())
                            {
                                flag2 = false;
                            }
                        }
                        if (flag2)
                        {
                            flag = true;
                            this.result = WorldReactionData.ResultType.FAIL;
                        }
                        else if (this.countdownTurn < 0)
                        {
                            flag = true;
                            this.GetResult();
                        }
                        break;
                    }
                // Covers MODIFIED_SECRETLY, MODIFIED_ABOVE_BOARD and NONE. These fail only when
                // their region is destroyed, and they succeed on expiry through GetResult's
                // default.
                default:
                    if (this.affectRegionId != 0 && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        flag = true;
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    else if (this.countdownTurn < 0)
                    {
                        flag = true;
                        this.GetResult();
                    }
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Posts world news that the COP vote did not pass, in the host city's region. This item
        /// has no parameters.
        /// </summary>
        private void AddCOPNotPassToTopNews(int cityId)
        {
            List<RegionCityStatic> regionCityStatic = StaticDataManager.Instance.Filter<RegionCityStatic>((RegionCityStatic obj) => obj.Id == cityId);
            int belongRegion = regionCityStatic[0].BelongRegion;
            WorldManager.Instance.AddToTopNewsList(belongRegion, null, ENewsType.D, ENamePosition.NONE, ELocType.COP_RESULT_NOT_PASS, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Posts the passing news. For ordinary votes, the group name and ban flag choose the text.
        /// For COP_SCENARIO3, a reduceCarbonRegionId of 0 gives world-wide wording, and any other
        /// value gives that region's abbreviation key. The group name is read from this instance,
        /// not from data.
        /// </summary>
        private void AddCOPPassToTopNews(int cityId, WorldReactionData data)
        {
            List<RegionCityStatic> regionCityStatic = StaticDataManager.Instance.Filter<RegionCityStatic>((RegionCityStatic obj) => obj.Id == cityId);
            List<string> parameters = new List<string>();

            int belongRegion = regionCityStatic[0].BelongRegion;
            if (data.type != WorldReactionType.COP_SCENARIO3)
            {
                parameters.Add(this.locGroupName);
                ELocType type;
                if (data.banFlag == 1)
                {
                    type = ELocType.COP_BAN;
                }
                else
                {
                    type = ELocType.COP_RESTRICT;
                }
                WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.B, ENamePosition.BEHIND, type, ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
            else if (data.reduceCarbonRegionId == 0)
            {
                parameters.Add("LOC_World");
                WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.B, ENamePosition.BEHIND, ELocType.COP_SCENARIO2_WORLD, ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
            else
            {
                string name = "LOC_UI_Ability_Tab_Abbr_" + data.reduceCarbonRegionId.ToString();
                parameters.Add(name);
                WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.B, ENamePosition.BEHIND, ELocType.COP_SCENARIO2_REGION, ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Posts one region's vote: type A news for yes and type C news for no.
        /// </summary>
        private void AddCOPVoteToTopNews(Region region, bool result)
        {
            int regionId = region.regionId;
            if (result)
            {
                WorldManager.Instance.AddToTopNewsList(regionId, null, ENewsType.A, ENamePosition.NONE, ELocType.COP_VOTE_YES, ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
            else
            {
                WorldManager.Instance.AddToTopNewsList(regionId, null, ENewsType.C, ENamePosition.NONE, ELocType.COP_VOTE_NO, ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Posts news that a regional requirement was met. News goes to the ability's own region,
        /// while the text names affectRegionId. Groups are matched by the ids in their ';'-separated
        /// list, and the first match supplies the name.
        /// </summary>
        private void AddRegionRequirementToTopNews(int abilityId)
        {
            List<AbilityGroupStatic> source = StaticDataManager.Instance.Filter<AbilityGroupStatic>((AbilityGroupStatic obj) => obj.ContainAbility.Split(';').Contains(abilityId.ToString() ));
            int belongRegion = AbilityManager.Instance.AbilityDictionary[abilityId].belongRegionId;
            List<string> parameters = new List<string>();
            parameters.Add(source[0].LocGroupName);
            parameters.Add("LOC_UI_Ability_Tab_Abbr_" + affectRegionId.ToString());
            WorldManager.Instance.AddToTopNewsList(belongRegion, parameters, ENewsType.C, ENamePosition.BEHIND, ELocType.LOCAL_NEEDS_EVENT, ENewsArea.BOTH, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Collects an ability's prerequisites depth-first, each one placed after its own
        /// prerequisites. If A needs B and B needs C, the result for A is [C, B]. Zero conditions
        /// are skipped, and a shared prerequisite appears once per path.
        /// </summary>
        private List<int> _GetConditionList(int abilityId)
        {
            List<int> list = new List<int>();
            LearntAbility learntAbility = AbilityManager.Instance.AbilityDictionary[abilityId];
            for (int i = 0; i < learntAbility.UnlockConditions.Count; i++)
            {
                if (learntAbility.UnlockConditions[i] != 0)
                {
                    List<int> list2 = _GetConditionList(learntAbility.UnlockConditions[i]);
                    for (int j = 0; j < list2.Count; j++)
                    {
                        list.Add(list2[j]);
                    }
                    list.Add(learntAbility.UnlockConditions[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Decides the outcome when CheckComplete calls it, either on expiry or, for
        /// REGION_REQUIREMENT, while the reaction is still running. Awareness thresholds compare a
        /// region's fraction against completeAwareness divided by 100.
        /// </summary>
        private void GetResult()
        {
            switch (this.type)
            {
                case WorldReactionType.COP_VOTE:
                {
                    // num counts regions voting yes, and num2 counts regions still standing;
                    // destroyed regions neither vote nor count.
                    float num = 0f;
                    float num2 = 0f;
                    foreach (Region current in WorldManager.Instance.GetRegionDictionary().Values)
                    {
                        if (!current.GetRegionDestroyed())
                        {
                            num2 += 1f;
                            if (current.GetAwarenessPercent >= this.completeAwareness / 100f)
                            {
                                num += 1f;
                                this.AddCOPVoteToTopNews(current, true);
                            }
                            else
                            {
                                this.AddCOPVoteToTopNews(current, false);
                            }
                        }
                    }
                    // A tie passes: 3 yes out of 6 gives 0.5. If every region is destroyed, 0/0 is
                    // NaN, the comparison is false, and the vote fails.
                    if (num / num2 >= 0.5f)
                    {
                        this.result = WorldReactionData.ResultType.SUCCESS;
                        this.AddCOPPassToTopNews(this.holdCityId, this);
						// Counts approved votes on WorldManager.
						WorldManager.Instance.CopApproveTime++;
                    }
                    else
                    {
                        this.result = WorldReactionData.ResultType.FAIL;
                        this.AddCOPNotPassToTopNews(this.holdCityId);
                    }
                    break;
                }
                case WorldReactionType.COP_SCENARIO3:
                    // Scenario 3 always passes once it is judged, with no vote taken.
                    this.result = WorldReactionData.ResultType.SUCCESS;
                    this.AddCOPPassToTopNews(this.holdCityId, this);
                    break;
                case WorldReactionType.GOVERNMENT_ACTION:
                    // A government action without abilities succeeds unconditionally; otherwise
                    // the affected region's awareness must reach the threshold.
                    if (this.modifyAblities.Count == 0)
                    {
                        this.result = WorldReactionData.ResultType.SUCCESS;
                    }
                    else if (WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetAwarenessPercent >= this.completeAwareness / 100f)
                    {
                        this.result = WorldReactionData.ResultType.SUCCESS;
                    }
                    else
                    {
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
                    break;
				case WorldReactionType.BUILD_SHELTER:
					if (WorldManager.Instance.GetRegionDictionary()[this.shelterRegionId].GetAwarenessPercent >= this.completeAwareness / 100f)
                    {
                        this.result = WorldReactionData.ResultType.SUCCESS;
                    }
                    else
                    {
                        this.result = WorldReactionData.ResultType.FAIL;
                    }
					break;
                case WorldReactionType.REGION_REQUIREMENT:
                    if (this.modifyAblities.Count == 0)
                    {
                        this.result = WorldReactionData.ResultType.SUCCESS;
                    }
                    else
                    {
                        // Scans from the last ability to the first. Each unlearnt ability sets
                        // FAIL, and the first learnt one found sets SUCCESS, posts news and stops.
                        // With [4, 7, 9] and only 7 learnt, 9 sets FAIL, then 7 sets SUCCESS and
                        // news is posted for 7.
                        for (int i = this.modifyAblities.Count - 1; i >= 0; i--)
                        {
                            LearntAbility learntAbility = AbilityManager.Instance.AbilityDictionary[this.modifyAblities[i]];
                            if (AbilityManager.Instance.LearntAbilities.Contains(learntAbility.ID))
                            {
                                this.result = WorldReactionData.ResultType.SUCCESS;
                                this.AddRegionRequirementToTopNews(modifyAblities[i]);
                                break;
                            }
                            this.result = WorldReactionData.ResultType.FAIL;
                        }
                    }
                    break;
                default:
                    this.result = WorldReactionData.ResultType.SUCCESS;
                    break;
            }
        }

        /// <summary>
        /// Save keys are the numeric values of these members as strings, "0" to "5". Reordering or
        /// inserting members changes the keys that existing saves use.
        /// </summary>
        private enum SaveLoadItem
        {
            ID,
            COUNTDOWNTURN,
            HOLDCITYID,
            RESULT,
            MAXCOUNTDOWN,
            AFFECTREGIONID
        }

        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Saves only state that changes during play; every other field is rebuilt from the static
        /// table through Id on load.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var ser = new Dictionary<string, object>();
            ser[T(SaveLoadItem.ID)] = Id;
            ser[T(SaveLoadItem.COUNTDOWNTURN)] = countdownTurn;
            ser[T(SaveLoadItem.HOLDCITYID)] = holdCityId;
            ser[T(SaveLoadItem.RESULT)] = (int)result;
            ser[T(SaveLoadItem.MAXCOUNTDOWN)] = maxCountdown;
            ser[T(SaveLoadItem.AFFECTREGIONID)] = affectRegionId;
            return ser;
        }

        /// <summary>
        /// The static initializer runs first, and the saved values are applied afterwards. The
        /// initializer resets maxCountdown, countdownTurn and affectRegionId from the table, so the
        /// reverse order would lose the saved progress.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert.ToInt32 accepts any boxed numeric type the serializer produced, such as long
            // or double.
            var staticData = StaticDataManager.Instance.Get<WorldReactionTableStatic>(Convert.ToInt32(data[T(SaveLoadItem.ID)]));
            initializeStaticProperty(staticData);

            countdownTurn = Convert.ToInt32(data[T(SaveLoadItem.COUNTDOWNTURN)]);
            holdCityId = Convert.ToInt32(data[T(SaveLoadItem.HOLDCITYID)]);
            result = (ResultType)Convert.ToInt32(data[T(SaveLoadItem.RESULT)]);
            maxCountdown = Convert.ToInt32(data[T(SaveLoadItem.MAXCOUNTDOWN)]);
            // The saved region replaces the one the ability group just supplied.
            affectRegionId = Convert.ToInt32(data[T(SaveLoadItem.AFFECTREGIONID)]);
        }
    }
}
