/*
 * Runs the opposing character once per game period. Update notices that gameTime has changed and
 * calls _OnPeriod, which takes one of three paths: it spawns Leo from hiding, counts down its
 * preparation, or counts down to the next action that _DoAction performs. The countdowns and the
 * action mode live on WorldManager in its PM_Leo fields, not on this component, so Serialize and
 * Deserialize write and read them together with Leo's own position and state. Influence and
 * Slowdown are looked up fresh from the rumor abilities learnt in the region of Leo's current
 * city. OnUpdate moves Leo and switches it between WORK and DISABLE according to that influence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    /// <summary>
    /// Leo, the opposing character. Each period it runs its life: once the world is warm enough
    /// (and after ReBirthTime periods when it was removed) it appears on the most polluted city,
    /// prepares for PrepareTime periods, then acts every ActionInterval periods as the action mode
    /// says: cleans the city's carbon, raises the region's awareness or builds a lab. Its influence
    /// is what the region's Leo rumors leave of it; without influence it is disabled.
    /// </summary>
    public class CharacterLeo : BaseCharacter
    {
        /// <summary>
        /// The number of periods that Hide stores in ReBirthTimeCount. _OnPeriod only picks a city
        /// for Leo while that count is zero or below.
        /// </summary>
        public int ReBirthTime = 12;
        /// <summary>
        /// The number of periods Leo spends in MoveTo after it appears. _OnPeriod copies it into
        /// the world's disappear-wait counter and its max.
        /// </summary>
        public int PrepareTime = 2;
        /// <summary>
        /// The number of periods between actions. With 3, _DoAction runs on every third working
        /// period once Leo is active.
        /// </summary>
        public int ActionInterval = 3;
        public GameObject model;
        /// <summary>
        /// The last gameTime that Update handled. Starting at -1 lets the first period run.
        /// Deserialize sets it to the loaded time so that period does not run a second time.
        /// </summary>
        private int _lastTurn = -1;

        public LeoState currentState = LeoState.NOT_WORK;
        public int ReBirthTimeCount { get; set; }
        /// <summary>
        /// The cached node of StaySourceId. _OnPeriod fetches it again whenever it is null or
        /// belongs to another city.
        /// </summary>
        public SourceNode cityObj { get; set; }

        protected override int MovingLimit
        {
            get { return CharacterManager.Instance.LeoMovingLimit; }
        }

        /// <summary>1 minus the leoReduce of the rumors learnt in the region Leo stays in, at least 0.</summary>
        public float Influence
        {
            get
            {
                LearntAbility rumor;
                float reduce = 0f;
                if (AbilityManager.Instance.LearntRumorLeoAbilities.TryGetValue(GetStayRegionId(), out rumor))
                {
                    reduce = rumor.leoReduce;
                }
                // Clamp01 keeps the result within 0 to 1. A leoReduce of 0.3 gives 0.7, 1.5 gives
                // 0, which makes OnUpdate set DISABLE, and a negative reduce still gives 1.
                return Mathf.Clamp01(1f - reduce);
            }
        }

        /// <summary>The slowdownLeo of the rumors learnt in the region Leo stays in: his next move waits that much longer (0.5: half the travel interval more).</summary>
        public float Slowdown
        {
            get
            {
                LearntAbility rumor;
                // Gives 0, meaning no extra wait, when no rumor of this kind is learnt in Leo's
                // region.
                return AbilityManager.Instance.LearntRumorSlowdownLeo.TryGetValue(GetStayRegionId(), out rumor) ? rumor.slowdownLeo : 0f;
            }
        }

        /// <summary>
        /// Returns Leo to NOT_WORK with no city and no rebirth wait. Only the model is hidden; the
        /// GameObject stays active so that Update keeps polling for new periods.
        /// </summary>
        public override void Reset()
        {
            currentState = LeoState.NOT_WORK;
            ReBirthTimeCount = 0;
            cityObj = null;
            base.Reset();
            model.SetActive(false);
            gameObject.SetActive(true);
        }

        public void OnUpdate(float deltaTime)
        {
            _Move(deltaTime);
            if (!IsTraveling && ActiveState == CharacterState.Active)
            {
                // The state follows influence only once Leo has arrived and is Active. While Leo
                // travels or prepares, the previous state is kept.
                currentState = Influence > 0f ? LeoState.WORK : LeoState.DISABLE;
            }
        }

        void Update()
        {
            // These guards make _OnPeriod run at most once for each gameTime value, and only for
            // the Leo that CharacterManager tracks while the game is on, however many frames pass.
            if (CharacterManager.Instance == null || TimeManager.Instance == null || CharacterManager.Instance.Leo != this
                || TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON || TimeManager.Instance.gameTime == _lastTurn)
            {
                return;
            }
            _lastTurn = TimeManager.Instance.gameTime;
            _OnPeriod();
        }

        /// <summary>
        /// The branches follow ActiveState: Hide may spawn Leo, MoveTo counts down preparation, and
        /// any other state counts down to the next action.
        /// </summary>
        private void _OnPeriod()
        {
            WorldManager world = WorldManager.Instance;
            if (ActiveState == CharacterState.Hide)
            {
                // A city is chosen only when the rebirth wait is used up and CharacterManager says
                // Leo should be active. A result of -1 keeps Leo hidden for this period.
                int cityId = ReBirthTimeCount <= 0 && CharacterManager.Instance.LeoShouldActive ? Assets.Script.AI.AIManager.Instance.GetLeoAI().SelectStartRegionForLeo() : -1;
                if (cityId != -1)
                {
                    // A mode of 0 means none has been chosen, so it falls back to CleanCarbon. A
                    // mode that was already set or loaded is kept.
                    if (world.PM_LeoActionMode == 0)
                    {
                        world.PM_LeoActionMode = LeoActionMode.CleanCarbon;
                    }
                    // Both the counter and its max start at PrepareTime. With 2, the MoveTo branch
                    // takes the counter to 1 on the first period and to 0 on the second.
                    world.PM_LeoCurrentDisappearWait = world.PM_LeoCurrentDisappearWait_Max = PrepareTime;
                    CharacterManager.Instance.ShowLeo(cityId);
                }
                return;
            }
            if (cityObj == null || cityObj.m_sourceId != StaySourceId)
            {
                cityObj = world.GetSourceNode(StaySourceId);
            }
            // A destroyed city ends Leo's stay at once, and nothing else runs in this period.
            if (cityObj != null && cityObj.GetIsDestroyed())
            {
                CharacterManager.Instance.HideLeo();
                return;
            }
            if (ActiveState == CharacterState.MoveTo)
            {
                // When the prepare counter reaches 0, Leo becomes Active and WORK, and the action
                // countdown starts fresh at ActionInterval.
                if (--world.PM_LeoCurrentDisappearWait <= 0)
                {
                    ActiveState = CharacterState.Active;
                    currentState = LeoState.WORK;
                    world.PM_LeoCurrentActionInterval = world.PM_LeoCurrentActionInterval_Max = ActionInterval;
                }
            }
            else if (!IsTraveling && cityObj != null && currentState == LeoState.WORK && --world.PM_LeoCurrentActionInterval <= 0)
            {
                // Because && short-circuits, the interval is decremented only while Leo is not
                // traveling, has a city and is in WORK. Traveling or DISABLE therefore pause the
                // countdown without using it up.
                _DoAction();
                // Only the counter is reset here; the max set at activation is left as it is.
                world.PM_LeoCurrentActionInterval = ActionInterval;
            }
        }

        private void _DoAction()
        {
            WorldManager world = WorldManager.Instance;
            // The phase is clamped to 1 to 3, so phase0 still reads the P1 table values.
            int phase = Mathf.Clamp((int)CharacterManager.Instance.LeoCurrentPhase, 1, 3);
            // Strength scales every action. For example, an influence of 0.7 with a news modifier
            // of 1 gives 0.7.
            float strength = Influence * world.PM_LeoSpeedNewsModifier;
            WorldManager_Scenario4 followers = world as WorldManager_Scenario4;
            // This applies only to Scenario 4 worlds and modes up to Terminator, so mode 0 or
            // above 4 never indexes the array. Each city id in the record list is skipped, which
            // keeps a city from being recruited twice.
            if (followers != null && world.PM_LeoActionMode <= LeoActionMode.Terminator && !followers.PM_LeoFollower_RecordList.Contains(StaySourceId))
            {
                // Scenario4: modes 1-4 also recruit a carbon, awareness, CCS or special follower in Leo's city.
                Leo_Follower_Type[] kinds = { Leo_Follower_Type.CARBON_FOLLOWER, Leo_Follower_Type.AWARENESS_FOLLOWER, Leo_Follower_Type.CCS_FOLLOWER, Leo_Follower_Type.SPECIAL_FOLLOWER };
                followers.PM_RecruitFollower(StaySourceId, kinds[world.PM_LeoActionMode - 1]);
            }
            switch (world.PM_LeoActionMode)
            {
                case LeoActionMode.CleanCarbon:
                    float carbon = phase == 1 ? world.GlobalTable.LeoDecreaseCarbonP1 : phase == 2 ? world.GlobalTable.LeoDecreaseCarbonP2 : world.GlobalTable.LeoDecreaseCarbonP3;
                    float left = cityObj.LeoCanDecreasePollutionPoints - cityObj.LeoDecreasePollutionNumber;
                    // The total cleaned never passes LeoCanDecreasePollutionPoints. For example,
                    // carbon 10 at strength 0.7 gives 7, but with 5 left only 5 is added; when
                    // nothing is left, Max(0, left) adds 0.
                    cityObj.LeoDecreasePollutionNumber += Mathf.Clamp(carbon * strength, 0f, Mathf.Max(0f, left));
                    break;
                case LeoActionMode.Awareness:
                // Terminator shares the awareness effect of Awareness.
                case LeoActionMode.Terminator:
                    float awareness = phase == 1 ? world.GlobalTable.LeoIncreaseResearchAwarenessP1 : phase == 2 ? world.GlobalTable.LeoIncreaseResearchAwarenessP2 : world.GlobalTable.LeoIncreaseResearchAwarenessP3;
                    // Region.UpdateDisasterAwarenessPoints clamps the result to
                    // 0..MaxRegionAwareness.
                    cityObj.BelongedRegion.UpdateDisasterAwarenessPoints(awareness * strength);
                    break;
                case LeoActionMode.Lab:
                    // The lab list stays free of duplicates, so further Lab actions in the same
                    // city change nothing.
                    if (!world.PM_GetLeoLabList().Contains(StaySourceId))
                    {
                        world.PM_GetLeoLabList().Add(StaySourceId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the rebirth wait. The GameObject stays active so that Update keeps running.
        /// </summary>
        public override void Hide()
        {
            ReBirthTimeCount = ReBirthTime;
            cityObj = null;
            model.SetActive(false);
        }

        public override void Show()
        {
            model.SetActive(true);
        }

        public int GetStayRegionId()
        {
            SourceNode city = WorldManager.Instance.GetSourceNode(StaySourceId);
            // Returns -1 when StaySourceId has no node.
            return city != null ? city.BelongedRegion.regionId : -1;
        }

        /// <summary>True while Leo is at work in that city.</summary>
        public bool IsLeoTakeEffectOnCity(int cityId)
        {
            return StaySourceId == cityId && !IsTraveling && ActiveState == CharacterState.Active && currentState != LeoState.DISABLE;
        }

        /// <summary>
        /// These numbers are the save keys, so reordering the members would misread existing saves.
        /// </summary>
        private enum SaveLoadItem
        {
            ACTIVESTATE,
            STAYSOURCEID,
            MOVINGTIMELEFT,
            REBIRTHTIMECOUNT,
            CURRENTSTATE,
            POSITION,
            TARGETPOSITION,
            ISTRAVELING,
            ACTION,
        }

        /// <summary>
        /// Turns an item into its key; for example, ACTION becomes "8".
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict[T(SaveLoadItem.ACTIVESTATE)] = ActiveState;
            dict[T(SaveLoadItem.STAYSOURCEID)] = StaySourceId;
            dict[T(SaveLoadItem.MOVINGTIMELEFT)] = MovingTimeLeft;
            dict[T(SaveLoadItem.REBIRTHTIMECOUNT)] = ReBirthTimeCount;
            dict[T(SaveLoadItem.CURRENTSTATE)] = (int)currentState;
            // Vectors are stored as JSON strings and parsed back with JsonUtility in Deserialize.
            dict[T(SaveLoadItem.POSITION)] = JsonUtility.ToJson(transform.position);
            dict[T(SaveLoadItem.TARGETPOSITION)] = JsonUtility.ToJson(TargetPosition);
            dict[T(SaveLoadItem.ISTRAVELING)] = IsTraveling;
            WorldManager w = WorldManager.Instance;
            // The order of this list is what Deserialize reads by index 0 to 4: mode, interval,
            // interval max, wait, wait max.
            dict[T(SaveLoadItem.ACTION)] = new List<object> { w.PM_LeoActionMode, w.PM_LeoCurrentActionInterval, w.PM_LeoCurrentActionInterval_Max, w.PM_LeoCurrentDisappearWait, w.PM_LeoCurrentDisappearWait_Max };
            return dict;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            ActiveState = Convert.ToInt32(data[T(SaveLoadItem.ACTIVESTATE)]);
            StaySourceId = Convert.ToInt32(data[T(SaveLoadItem.STAYSOURCEID)]);
            MovingTimeLeft = Convert.ToInt32(data[T(SaveLoadItem.MOVINGTIMELEFT)]);
            ReBirthTimeCount = Convert.ToInt32(data[T(SaveLoadItem.REBIRTHTIMECOUNT)]);
            currentState = (LeoState)Convert.ToInt32(data[T(SaveLoadItem.CURRENTSTATE)]);
            transform.position = (Vector3)JsonUtility.FromJson(data[T(SaveLoadItem.POSITION)] as string, typeof(Vector3));
            TargetPosition = (Vector3)JsonUtility.FromJson(data[T(SaveLoadItem.TARGETPOSITION)] as string, typeof(Vector3));
            IsTraveling = Convert.ToBoolean(data[T(SaveLoadItem.ISTRAVELING)]);
            // Convert.ToInt32 accepts whichever numeric type the loader produced for each entry.
            var action = ((List<object>)data[T(SaveLoadItem.ACTION)]).ConvertAll(Convert.ToInt32);
            WorldManager w = WorldManager.Instance;
            w.PM_LeoActionMode = action[0];
            w.PM_LeoCurrentActionInterval = action[1];
            w.PM_LeoCurrentActionInterval_Max = action[2];
            w.PM_LeoCurrentDisappearWait = action[3];
            w.PM_LeoCurrentDisappearWait_Max = action[4];
            cityObj = WorldManager.Instance.GetSourceNode(StaySourceId);
            _lastTurn = TimeManager.Instance.gameTime;
            // The model is visible only when the loaded state is not Hide.
            model.SetActive(ActiveState != CharacterState.Hide);
        }
    }
}
