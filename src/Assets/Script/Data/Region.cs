/*
 * Runs one region's monthly economy. OnUpdatePerPeriod sums pollution, profit and awareness from
 * the abilities AbilityManager lists for the region and splits the pollution over its living,
 * emitting cities by health. It then adds awareness and research and turns the accumulated profit
 * into coins. Coins are tracked in _coins: tapping one pays DarkForceManager at once, and expired
 * ones are dropped in OnCollectOneCoin. Initialize has to run first, because Reset and the monthly
 * update use the money pack it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    /// <summary>
    /// One region of the globe: its cities, awareness, research, money pack and coins. WorldManager
    /// builds it; TimeManager runs OnUpdatePerPeriod once a month.
    /// </summary>
    public class Region : MonoBehaviour, ISerializableData
    {
        public int regionId;
        public Dictionary<int, SourceNode> sourceNodeDictionary = new Dictionary<int, SourceNode>();
        public List<Block> blockList = new List<Block>();
        [HideInInspector] public GameObject linkPointObject;
        [HideInInspector] public VFXMoneyPack_Icon moneyPackVFX;
        [HideInInspector] public VFXMoneyPack_Ring moneyPackRing;

        public float leoPollutionChangeValue;
        /// <summary>
        /// The number of months one coin takes at the current profit, ceil(coinValue / profit). A
        /// coin value of 10 at a profit of 3 gives 4; with no profit it is 0.
        /// </summary>
        public int CoinPopupTurns;
        public bool IsPollutionAbilityLearned;
        /// <summary>
        /// Reset sums the health of all cities, while OnUpdatePerPeriod sums only the living ones.
        /// </summary>
        public float RegionHealthPoint;
        public float RegionBioResearchPoints { get; set; }
        public float PotentialAwareness;
        /// <summary>
        /// Removed cities are set to 0 instead of being deleted, and BuildShelterInCities skips
        /// entries of 0.
        /// </summary>
        public List<int> NewShelterCityList = new List<int>();
        /// <summary>
        /// Values of pending combo coins. Each becomes a coin at the next monthly update, and the
        /// list is then cleared.
        /// </summary>
        public List<int> comboProfitList = new List<int>();
        /// <summary>The awareness each learnt ability has given this region so far (by ability id); it stops at the ability's AwarenessTotal.</summary>
        public Dictionary<int, float> abilityAwarenessGiven = new Dictionary<int, float>();

        /// <summary>
        /// UpdateDisasterAwarenessPoints keeps this within 0..MaxRegionAwareness.
        /// </summary>
        protected float _awareness;
        /// <summary>
        /// Profit not yet turned into coins; the coin loop takes whole coin values from it.
        /// </summary>
        protected float _moneyCounter;
        protected bool _isDestroyed;
        protected List<CurrencyCoin> _coins = new List<CurrencyCoin>();

        /// <summary>
        /// A fraction of the maximum; for example, 30 of 100 gives 0.3.
        /// </summary>
        public float GetAwarenessPercent { get { return _awareness / WorldManager.Instance.MaxRegionAwareness; } }

        public void Initialize()
        {
            // The icon is parented to linkPointObject, so that object has to be set before
            // Initialize.
            moneyPackVFX = new GameObject("MoneyPack").AddComponent<VFXMoneyPack_Icon>();
            moneyPackVFX.transform.SetParent(linkPointObject.transform, false);
            moneyPackVFX.icon.AddComponent<MeshRenderer>();
            moneyPackVFX.Initialize();
            // A divested ability gives its awareness again from nothing when it is bought again.
            EventManager.Instance.OnAbilityDegenerated += (sender, args) => abilityAwarenessGiven.Remove(args.abilityId);
            Reset();
        }

        public void Reset()
        {
            _awareness = 0;
            _moneyCounter = 0;
            _isDestroyed = false;
            leoPollutionChangeValue = 0;
            CoinPopupTurns = 0;
            IsPollutionAbilityLearned = false;
            RegionBioResearchPoints = 0;
            PotentialAwareness = 0;
            NewShelterCityList.Clear();
            comboProfitList.Clear();
            abilityAwarenessGiven.Clear();
            foreach (var coin in _coins) if (coin != null) Destroy(coin.gameObject);
            _coins.Clear();
            // Counts the health of every city, destroyed or not, until the first monthly update
            // narrows it to living cities.
            RegionHealthPoint = sourceNodeDictionary.Values.Sum(s => s.CityHealthPoint);
            moneyPackVFX.OnReset(0, 0, 0, 0);
        }

        public bool GetRegionDestroyed() { return _isDestroyed; }

        public float GetRegionResearchAwarenessPoints() { return _awareness; }

        public float GetRegionPollutionPoints()
        {
            return sourceNodeDictionary.Values.Sum(s => s.PollutionPoints);
        }

        /// <summary>Monthly: pollution of the cities from learnt abilities, awareness, research, money and coins.</summary>
        public void OnUpdatePerPeriod()
        {
            var abilities = AbilityManager.Instance;
            LearntAbility product, impExp;
            abilities.LearntProductAbilities.TryGetValue(regionId, out product);
            abilities.LearntImpExpAbilities.TryGetValue(regionId, out impExp);
            // TryGetValue leaves null when nothing is learnt, so the flag is true only when a
            // product ability exists here.
            IsPollutionAbilityLearned = product != null;

            float pollution = 0, profit = 0, awareness = 0;
            var given = new Dictionary<int, float>();
            foreach (var a in new[] { product, impExp })
            {
                if (a == null) continue;
                // For example, an increase of 5 plus a population modifier of 0.5 times 4 growth
                // steps gives 7.
                pollution += a.pollutionIncrease + a.pollutionPopulationModifier * WorldManager.Instance.PopulationGrowthTimes;
            }
            // Profit and awareness of each ability learnt here (exports: in their importing region), with the reactions' profit modifiers;
            // an ability's awareness comes AwarenessOneTurn a month until it has given its AwarenessTotal.
            var reactions = WorldManager.Instance.currentWorldReaction;
            foreach (int id in abilities.LearntAbilities)
            {
                LearntAbility a = abilities.AbilityDictionary[id];
                // Product abilities count for the region they belong to and import/export
                // abilities for the region that imports them; every other skill type is skipped.
                if (a.skillType == SkillType.PRODUCT ? a.belongRegionId != regionId : a.skillType != SkillType.IMPORT_EXPORT || a.ImportRegionId != regionId) continue;
                short modifier;
                float percent;
                reactions.abilityProfitModifierDic.TryGetValue(id, out modifier);
                reactions.abilityProfitPercentDic.TryGetValue(id, out percent);
                // Missing keys leave the modifier and percent at 0. For example, a profitOneTurn
                // of 10 with a percent of 0.2 and a modifier of 3 gives 15.
                profit += a.profitOneTurn * (1 + percent) + modifier;
                float sofar;
                abilityAwarenessGiven.TryGetValue(id, out sofar);
                // With 4 a month and a total of 10, an ability gives 4, 4, 2 and then 0. Progress
                // goes into the local dictionary first and is kept only if the awareness is
                // applied.
                float add = Mathf.Min(a.awarenessOneTurn, a.awarenessTotal - sofar);
                given[id] = sofar + add;
                awareness += add;
            }
            float reduce;
            // A reduce of 0.25 leaves 75% of the pollution.
            if (WorldManager.Instance.currentWorldReaction.carbonReducePercentDic.TryGetValue(regionId, out reduce))
                pollution *= 1 - reduce;

            var alive = sourceNodeDictionary.Values.Where(s => !s.GetIsDestroyed()).ToList();
            float totalHP = alive.Sum(s => (float)s.CityHealthPoint);
            foreach (var city in alive)
                if (((PollutionBehaviourSource)city.pollutionBehaviour).IsEmitting)
                    city.PollutionPoints = totalHP > 0 ? pollution * city.CityHealthPoint / totalHP : 0;
            RegionHealthPoint = totalHP;

            // During the awareness-prevent countdown, neither the awareness nor the per-ability
            // progress advances, so an ability's total is not used up.
            if (!WorldManager.Instance.IsInAwarenessPreventCountDown(regionId))
            {
                UpdateDisasterAwarenessPoints(awareness);
                foreach (var g in given) abilityAwarenessGiven[g.Key] = g.Value;
            }
            // Research grows each month by the awareness fraction; 30 of 100 adds 0.3.
            if (!_isDestroyed) RegionBioResearchPoints += _awareness / WorldManager.Instance.MaxRegionAwareness;

            // A destroyed region earns nothing, but its money counter keeps what it had.
            if (_isDestroyed) profit = 0;
            float coinValue = WorldManager.Instance.OneCoinValue;
            CoinPopupTurns = profit > 0 ? Mathf.CeilToInt(coinValue / profit) : 0;
            _moneyCounter += profit;
            // Combo coins are dropped before the regular ones.
            foreach (int combo in comboProfitList) CreateCoin(combo);
            comboProfitList.Clear();
            // A counter of 25 with a coin value of 10 drops two coins and keeps 5, and each coin
            // pulses a ring.
            while (profit > 0 && _moneyCounter >= coinValue)
            {
                _moneyCounter -= coinValue;
                CreateCoin(0);
                PulseRing(coinValue, profit);
            }
            moneyPackVFX.OnReset(coinValue, _moneyCounter, coinValue, profit);
            // The money pack icon shows only while there is profit.
            moneyPackVFX.OnShowHideIcon(profit > 0, false);
        }

        /// <summary>Drops a coin over a living city; a non-zero comboProfit makes it a combo coin.</summary>
        public CurrencyCoin CreateCoin(int comboProfit, int cityId = 0)
        {
            SourceNode city;
            if (!sourceNodeDictionary.TryGetValue(cityId, out city))
                city = sourceNodeDictionary.Values.FirstOrDefault(s => !s.GetIsDestroyed()) ?? sourceNodeDictionary.Values.FirstOrDefault();
            GameObject go = Instantiate(WorldManager.Instance.coinPrefab);
            var coin = go.GetComponent<CurrencyCoin>() ?? go.AddComponent<CurrencyCoin>();
            coin.transform.position = city != null ? city.transform.position : linkPointObject.transform.position;
            coin.ParentRegion = this;
            // OnCollectOneCoin compares this time with DestroyTime to decide when a coin has
            // expired.
            coin.GenerateGameTime = TimeManager.Instance.gameTime;
            coin.harborId = regionId;
            coin.comboProfit = comboProfit;
            _coins.Add(coin);
            return coin;
        }

        /// <summary>A coin popped from the money pack: a ring from the pool pulses there and recycles itself when faded.</summary>
        void PulseRing(float coinValue, float profit)
        {
            moneyPackRing = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.MONEY_PACK_RING).GetComponent<VFXMoneyPack_Ring>();
            // Pooled rings are reused, so the MeshRenderer is added only when it is missing.
            if (moneyPackRing.ring.GetComponent<MeshRenderer>() == null) moneyPackRing.ring.AddComponent<MeshRenderer>();
            moneyPackRing.transform.position = linkPointObject.transform.position;
            moneyPackRing.Initialize();
            moneyPackRing.OnReset(coinValue, _moneyCounter, coinValue, profit);
        }

        /// <summary>A tap on a coin: it pays out at once.</summary>
        public void RemoveCoinById(CurrencyCoin coin)
        {
            _coins.Remove(coin);
            // A combo coin pays its comboProfit; any other coin pays OneCoinValue truncated to an
            // int.
            DarkForceManager.Instance.IncreaseDFP(coin.comboProfit != 0 ? coin.comboProfit : (int)WorldManager.Instance.OneCoinValue);
            Destroy(coin.gameObject);
        }

        /// <summary>A coin paid itself out on expiry (CurrencyCoin adds the points).</summary>
        public void OnCollectOneCoin(int harborId) { _coins.RemoveAll(c => c == null || TimeManager.Instance.gameTime - c.GenerateGameTime > c.DestroyTime); }

        /// <summary>
        /// Collecting a combo coin goes through the same cleanup.
        /// </summary>
        public void OnCollectComboCoin(int amount) { OnCollectOneCoin(regionId); }

        public void SetCurrencyByDisaster(int amount)
        {
            // An amount of zero or less creates no coin.
            if (amount > 0) CreateCoin(amount);
        }

        public void UpdateDisasterAwarenessPoints(float points)
        {
            // With a max of 100, 95 plus 10 stops at 100. Negative points lower awareness but
            // never below 0.
            _awareness = Mathf.Clamp(_awareness + points, 0, WorldManager.Instance.MaxRegionAwareness);
        }

        public float GetShelterModify()
        {
            LearntAbility ability;
            return AbilityManager.Instance.LearntShelterModify.TryGetValue(regionId, out ability) ? ability.shelterModify : 0;
        }

        /// <summary>The starting percentages of the region's first skill (its first PRODUCT ability), for the start-region preview.</summary>
        public void GetFirstSkillPercentage(ref float carbon, ref float awareness, ref float profit)
        {
            foreach (var ability in AbilityManager.Instance.AbilityDictionary.Values)
            {
                if (ability.belongRegionId != regionId || ability.skillType != SkillType.PRODUCT) continue;
                carbon = ability.UICarbonShow / WorldManager.Instance.AbilityMenuBarMax;
                profit = ability.UIProfitShow / WorldManager.Instance.AbilityMenuBarMax;
                awareness = ability.awarenessTotal / WorldManager.Instance.MaxRegionAwareness;
                // Only the first PRODUCT ability found in the dictionary's order is used. If none
                // matches, the ref values keep what the caller passed.
                return;
            }
        }

        /// <summary>Starts shelters in the living cities the shelter reaction chose when it started.</summary>
        public void BuildShelterInCities()
        {
            foreach (int id in NewShelterCityList)
                if (id != 0 && !sourceNodeDictionary[id].GetIsDestroyed()) sourceNodeDictionary[id].StartCountDownForShelter();
        }

        public void RemoveShelterCity(int sourceId)
        {
            int index = NewShelterCityList.IndexOf(sourceId);
            // Only the first match is set to 0, which keeps the positions of the other entries.
            if (index >= 0) NewShelterCityList[index] = 0;
        }

        /// <summary>The region is destroyed once none of its cities is alive.</summary>
        public void CheckIfDead()
        {
            // The destruction runs once, and only when no city is alive.
            if (_isDestroyed || sourceNodeDictionary.Values.Any(s => !s.GetIsDestroyed())) return;
            _isDestroyed = true;
            // Every block of the region is turned into destroyed landscape.
            foreach (var block in blockList) block.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.DESTROY);
            moneyPackVFX.OnShowHideIcon(false, true);
        }

        /// <summary>A dead city no longer counts toward the region's research.</summary>
        public void UpdateCCSPointsAfterSourceDead(int sourceId)
        {
            int alive = sourceNodeDictionary.Values.Count(s => !s.GetIsDestroyed());
            // This scales research by the living cities' share, counting the city that just died.
            // For example, 4 cities with 3 still alive gives three quarters.
            RegionBioResearchPoints *= sourceNodeDictionary.Count > 0 ? (float)alive / (alive + 1) : 0;
        }

        public void UpdateBoundaryVisualEffects()
        {
            // Outlines the region's blocks when it is the selected region.
            bool selected = WorldManager.Instance.GetCurrentSelectRegion() == regionId;
            foreach (var block in blockList) block.UpdateBlockOutline(selected);
        }

        public void UpdateWhenGameEnd()
        {
            moneyPackVFX.OnShowHideIcon(false, false);
            foreach (var coin in _coins) if (coin != null) Destroy(coin.gameObject);
            _coins.Clear();
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data["0"] = _awareness;
            data["1"] = _moneyCounter;
            data["2"] = _isDestroyed;
            data["3"] = RegionBioResearchPoints;
            data["4"] = new List<object>(NewShelterCityList.Cast<object>());
            data["5"] = new List<object>(comboProfitList.Cast<object>());
            data["6"] = moneyPackVFX.Serialize(context);
            data["7"] = IsPollutionAbilityLearned;
            // The keys are stored as strings, and Deserialize parses them back with int.Parse.
            data["8"] = abilityAwarenessGiven.ToDictionary(kv => kv.Key.ToString(), kv => (object)kv.Value);
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            _awareness = Convert.ToSingle(data["0"]);
            _moneyCounter = Convert.ToSingle(data["1"]);
            _isDestroyed = Convert.ToBoolean(data["2"]);
            RegionBioResearchPoints = Convert.ToSingle(data["3"]);
            // A missing or non-list entry loads as an empty list.
            NewShelterCityList = ((data["4"] as List<object>) ?? new List<object>()).Select(o => Convert.ToInt32(o)).ToList();
            comboProfitList = ((data["5"] as List<object>) ?? new List<object>()).Select(o => Convert.ToInt32(o)).ToList();
            IsPollutionAbilityLearned = Convert.ToBoolean(data["7"]);
            abilityAwarenessGiven = ((data["8"] as Dictionary<string, object>) ?? new Dictionary<string, object>()).ToDictionary(kv => int.Parse(kv.Key), kv => Convert.ToSingle(kv.Value));
            var vfx = data["6"] as Dictionary<string, object>;
            // The money pack is restored only when its data is a dictionary.
            if (vfx != null) moneyPackVFX.Deserialize(context, vfx);
        }
    }
}
