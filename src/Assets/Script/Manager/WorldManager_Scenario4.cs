using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Data;

namespace Assets.Script.Manager
{
    /// <summary>
    /// The world of scenario 4: Leo recruits followers in cities; each one works off its strength month by month,
    /// and the player can bribe it into a corrupted follower.
    /// </summary>
    public class WorldManager_Scenario4 : WorldManager
    {
        public int brideAddOnMoney = 20;
        public int BribeTimes { get; set; }
        public List<int> PM_LeoFollower_RecordList = new List<int>();
        /// <summary>Remaining months of each follower by kind and city; every kind has an entry.</summary>
        public Dictionary<Leo_Follower_Type, Dictionary<int, float>> PM_LeoFollower_List =
            System.Enum.GetValues(typeof(Leo_Follower_Type)).Cast<Leo_Follower_Type>().ToDictionary(t => t, t => new Dictionary<int, float>());

        public override void Reset()
        {
            base.Reset();
            BribeTimes = 0;
            PM_LeoFollower_RecordList.Clear();
            foreach (var list in PM_LeoFollower_List.Values) list.Clear();
        }

        public int GetSourceBelongRegionId(int sourceId) { return GetSourceNode(sourceId).GetBelongRegionId(); }

        /// <summary>A follower of the kind joins the city for its strength in months.</summary>
        public void PM_RecruitFollower(int cityId, Leo_Follower_Type type)
        {
            var table = GlobalTable;
            float strength;
            switch (type)
            {
                case Leo_Follower_Type.AWARENESS_FOLLOWER:
                case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED: strength = table.AwarenessFollowerStrength; break;
                case Leo_Follower_Type.CARBON_FOLLOWER:
                case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED: strength = table.CarbonFollowerStrength; break;
                case Leo_Follower_Type.CCS_FOLLOWER:
                case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED: strength = table.CCSFollowerStrength; break;
                default: strength = table.SpecialFollowerStrength; break;
            }
            PM_LeoFollower_List[type][cityId] = strength;
            if (!PM_LeoFollower_RecordList.Contains(cityId)) PM_LeoFollower_RecordList.Add(cityId);
            AddtoCityEvents((CityEventType)type, cityId);
        }

        public void RemoveCityFollower(int cityId)
        {
            foreach (var pair in PM_LeoFollower_List)
                if (pair.Value.Remove(cityId)) RemoveFromCityEvents((CityEventType)pair.Key, cityId);
            PM_LeoFollower_RecordList.Remove(cityId);
        }

        /// <summary>
        /// Each month a follower works a month off, less the slowdownFollower of the region's rumors where they enable its
        /// (normal) kind. When done it acts once in its city as Leo's mode that recruits it, at Leo's phase values: cleans
        /// carbon, raises awareness, adds CCS research or (special) builds a lab; a corrupted one does the opposite for the
        /// player. Then it leaves the city.
        /// </summary>
        public override void OnUpdatePerPeriod()
        {
            base.OnUpdatePerPeriod();
            int phase = UnityEngine.Mathf.Clamp((int)CharacterManager.Instance.LeoCurrentPhase, 1, 3);
            float carbon = phase == 1 ? GlobalTable.LeoDecreaseCarbonP1 : phase == 2 ? GlobalTable.LeoDecreaseCarbonP2 : GlobalTable.LeoDecreaseCarbonP3;
            float awareness = phase == 1 ? GlobalTable.LeoIncreaseResearchAwarenessP1 : phase == 2 ? GlobalTable.LeoIncreaseResearchAwarenessP2 : GlobalTable.LeoIncreaseResearchAwarenessP3;
            foreach (var pair in PM_LeoFollower_List)
                foreach (int city in pair.Value.Keys.ToList())
                {
                    LearntAbility rumor;
                    AbilityManager.Instance.LearntRumorSlowdownLeo.TryGetValue(GetSourceBelongRegionId(city), out rumor);
                    float slow = rumor == null ? 0 : new[] { 0, rumor.enableAwarenessFollower, 0, rumor.enableCarbonFollower, 0, rumor.enableCCSFollower, 0, rumor.enableSpecialFollower, 0 }[(int)pair.Key] * rumor.slowdownFollower;
                    if ((pair.Value[city] -= 1 - slow) > 0) continue;
                    SourceNode node = GetSourceNode(city);
                    float sign = (int)pair.Key % 2 == 1 ? 1 : -1;
                    switch (pair.Key)
                    {
                        case Leo_Follower_Type.CARBON_FOLLOWER:
                        case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED: node.LeoDecreasePollutionNumber += sign * carbon; break;
                        case Leo_Follower_Type.AWARENESS_FOLLOWER:
                        case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED: node.BelongedRegion.UpdateDisasterAwarenessPoints(sign * awareness); break;
                        case Leo_Follower_Type.CCS_FOLLOWER:
                        case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED: node.BelongedRegion.RegionBioResearchPoints += sign * awareness; break;
                        default:
                            if (sign > 0 && !_leoLabList.Contains(city)) _leoLabList.Add(city);
                            if (sign < 0) _leoLabList.Remove(city);
                            break;
                    }
                    RemoveCityFollower(city);
                }
        }

        public override Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = base.Serialize(context);
            data["s4_0"] = BribeTimes;
            data["s4_1"] = PM_LeoFollower_List.SelectMany(p => p.Value.Select(c => (object)new Dictionary<string, object> { { "T", (int)p.Key }, { "C", c.Key }, { "V", c.Value } })).ToList();
            return data;
        }

        public override void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            base.Deserialize(context, data);
            BribeTimes = Convert.ToInt32(data["s4_0"]);
            PM_LeoFollower_RecordList.Clear();
            foreach (var list in PM_LeoFollower_List.Values) list.Clear();
            foreach (Dictionary<string, object> item in (data["s4_1"] as List<object>) ?? new List<object>())
            {
                int city = Convert.ToInt32(item["C"]);
                PM_LeoFollower_List[(Leo_Follower_Type)Convert.ToInt32(item["T"])][city] = Convert.ToSingle(item["V"]);
                if (!PM_LeoFollower_RecordList.Contains(city)) PM_LeoFollower_RecordList.Add(city);
            }
        }
    }
}
