/*
 * Tracks the player's dark force currency, a running lifetime total of it, and a separate leo
 * force counter, and saves and loads them as a string-keyed dictionary. A single instance is
 * registered in Awake; Initialize subscribes to game phase changes and calls Reset, which loads
 * the global table and seeds the starting balance. Income arrives through OnUpdatePerPeriod and
 * the two IncreaseDFP overloads: the integer one posts whole amounts, and the float one banks
 * fractions until they reach a whole point. DarkForceManager_Scenario2 adds temperature-based
 * income and phase-entry rewards, some paid only as HUD coin effects finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Cameras;
using Assets.Script.UI;
using Assets.Script.Manager.General;

using ObscuredDouble = CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble;
using ObscuredString = CodeStage.AntiCheat.ObscuredTypes.ObscuredString;

using UnityEngine.UI;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Keeps the current dark force balance in an anti-cheat float, a lifetime total, a fractional
    /// remainder, and one-shot flags for the 200 and 400 marks.
    /// </summary>
    public class DarkForceManager : MonoBehaviour, ISerializableData
    {
        public bool IsDarkForceVFX3D
        {
            get { return _isDarkForceVFX3D; }
        }

        private bool _isDarkForceVFX3D = true;

        private float _pollutionDarkPoint = 0f;

        private static DarkForceManager _instance;

        public static DarkForceManager Instance
        {
            get { return _instance; }
        }

        private GlobalTableStatic globalTable;

        /// <summary>
        /// Remainder of fractional income not yet moved into the balance; see IncreaseDFP(float).
        /// </summary>
        float m_fractionalDarkForcePoints = 0f;
        private ObscuredFloat m_DarkForcePoints;
        /// <summary>
        /// Lifetime total: raised by every increase, including Reset's starting value, but left
        /// unchanged by DecreaseDFP.
        /// </summary>
        private float _totalDarkForcePoints = 0f;

        float m_LeoForcePoints;

        /// <summary>
        /// Set once the balance crosses 200 or 400 in scenario 5, so each mark is logged only once;
        /// both flags are saved, so loading a game does not log a mark again.
        /// </summary>
        bool m_PointsHasPassed200;
        bool m_PointsHasPassed400;

        void Awake()
        {
            // A second copy destroys only this component, not its GameObject, and leaves the first
            // instance in place.
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Floors the stored balance, so 12.7 reads as 12.
        /// </summary>
        public int DarkForcePoints
        {
            get { return Mathf.FloorToInt(m_DarkForcePoints); }
        }

        public int TotalDarkForcePoints
        {
            get { return Mathf.FloorToInt(_totalDarkForcePoints); }
        }

        public int LeoForcePoints
        {
            get { return Mathf.FloorToInt(m_LeoForcePoints); }
        }

        public void Initialize()
        {
            EventManager.Instance.OnGamePhaseChange += OnGamePhaseChange;
            Reset();
        }

        /// <summary>
        /// Zeroes the total before _SetDFP adds the starting value, so after Reset the total equals
        /// the balance. The global table must be loaded before _SetDFP reads InitialDarkForceValue.
        /// </summary>
        public void Reset()
        {
            m_PointsHasPassed200 = false;
            m_PointsHasPassed400 = false;
            _pollutionDarkPoint = 0;
            _isDarkForceVFX3D = true;
            _totalDarkForcePoints = 0;
            m_DarkForcePoints = 0;
            m_fractionalDarkForcePoints = 0;
            globalTable = Singleton<StaticDataManager>.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            _SetDFP(globalTable.InitialDarkForceValue);
        }

        /// <summary>
        /// Pays no relief income until the player has learnt at least one ability. Phase 3 and
        /// Phase 4 share the Phase 3 amount, and any other phase pays nothing.
        /// </summary>
        public virtual void OnUpdatePerPeriod()
        {
            if(AbilityManager.Instance.LearntAbilities.Count > 0)
            {
                switch(WorldManager.Instance.CurrentGamePhase)
                {
                    case GamePhase.Phase1:
                        IncreaseDFP(globalTable.ReliefFundPhase1);
                        break;
                    case GamePhase.Phase2:
                        IncreaseDFP(globalTable.ReliefFundPhase2);
                        break;
                    case GamePhase.Phase3:
                    case GamePhase.Phase4:
                        IncreaseDFP(globalTable.ReliefFundPhase3);
                        break;
                }
            }
        }

        /// <summary>
        /// Overwrites the balance but adds to the total.
        /// </summary>
        private void _SetDFP(float point)
        {
            m_DarkForcePoints = point;
            _totalDarkForcePoints += point;
        }

        private void _SetLFP(float point)
        {
            m_LeoForcePoints = point;
        }

        /// <summary>
        /// Applies a whole amount to both the balance and the total; a negative amount lowers both.
        /// Only a positive amount raises the increase event.
        /// </summary>
        public void IncreaseDFP(int point)
        {
            // Balance before the change, used to tell whether this call crossed a threshold.
            var prevDF = (float)m_DarkForcePoints;
            m_DarkForcePoints += point;
            _totalDarkForcePoints += point;

            if (point > 0)
            {
                EventManager.Instance.DispatchEvent(new DarkForcePointIncreasedEventArgs(point));
            }

            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                {
                    var df = (float)m_DarkForcePoints;
                    // Fires only on the call that takes the balance from below 200 to 200 or more;
                    // for example, 190 plus 15 gives 205. One call from 190 to 450 logs both the
                    // 200 and 400 events.
                    if (!m_PointsHasPassed200 && prevDF < 200 && df >= 200)
                    {
                        m_PointsHasPassed200 = true;
                        // Event type is 1900 offset by the current scenario's enum value.
                        var dataToken = (DataTrack.EDataTrackType)1900 + (int)ScenarioManager.Instance.CurrentScenarioType;
                        var customData = new Dictionary<DataTrack.EDataTrackType, object>();
                        customData.Add(DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                        customData.Add(DataTrack.EDataTrackType.ScenarioEvent, "CurrencyReach200");
                        DataTrack.DataTrackBase.Instance.SetEventLog(dataToken, customData);
                    }
                    if (!m_PointsHasPassed400 && prevDF < 400 && df >= 400)
                    {
                        m_PointsHasPassed400 = true;
                        var dataToken = (DataTrack.EDataTrackType)1900 + (int)ScenarioManager.Instance.CurrentScenarioType;
                        var customData = new Dictionary<DataTrack.EDataTrackType, object>();
                        customData.Add(DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                        customData.Add(DataTrack.EDataTrackType.ScenarioEvent, "CurrencyReach400");
                        DataTrack.DataTrackBase.Instance.SetEventLog(dataToken, customData);
                    }
                }
            }
        }

        /// <summary>
        /// Banks fractional income and moves whole points into the balance and total once the
        /// bank's magnitude exceeds 1. For example, 0.6 plus 0.7 gives 1.3, so 1 point is added and
        /// 0.3 stays banked. Exactly 1.0 waits for the next call because the test is strict. A bank
        /// of -1.2 floors to -2 and leaves 0.8. This path skips the scenario 5 threshold logging.
        /// </summary>
        public void IncreaseDFP(float point)
        {
            m_fractionalDarkForcePoints += point;
            if (m_fractionalDarkForcePoints > 1 || m_fractionalDarkForcePoints < -1)
            {
                var fl = Mathf.Floor(m_fractionalDarkForcePoints);
                m_DarkForcePoints += fl;
                _totalDarkForcePoints += fl;
                m_fractionalDarkForcePoints -= fl;

                EventManager.Instance.DispatchEvent(new DarkForcePointIncreasedEventArgs(fl));
            }
        }

        public void IncreaseLFP(int point)
        {
            m_LeoForcePoints += point;
        }

        /// <summary>
        /// Clamps at zero, so taking 5 from 3 leaves 0.
        /// </summary>
        public void DecreaseLFP(int point)
        {
            m_LeoForcePoints -= point;
            _ValidateLFP();
        }

        /// <summary>
        /// Changes no points. It only spawns a coin collect object at the region's link point, and
        /// only for a positive amount.
        /// </summary>
        public void RaiseDarkForcePoint(int regionId, int darkforce)
        {
            if (darkforce <= 0)
                return;

            var objRegSpwan = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
            objRegSpwan.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
        }

        /// <summary>
        /// Lowers only the balance, clamped at zero; the lifetime total keeps earlier gains.
        /// </summary>
        public void DecreaseDFP(int point)
        {
            m_DarkForcePoints -= point;
            _ValidateDFP();
        }

        private void _ValidateLFP()
        {
            if (m_LeoForcePoints < 0)
            {
                m_LeoForcePoints = 0;
            }
        }

        private void _ValidateDFP()
        {
            if (m_DarkForcePoints < 0)
            {
                m_DarkForcePoints = 0;
            }
        }

        /// <summary>
        /// No reaction to phase changes here; subclasses override this.
        /// </summary>
        protected virtual void OnGamePhaseChange(object sender, GamePhaseChangeEventArgs args)
        {
            
        }

        /// <summary>
        /// Save keys are these members' integer values as strings ("0" to "6"), so reordering or
        /// inserting members changes the keys that earlier saves were written with.
        /// </summary>
        private enum SaveLoadItem
        {
            DARKFORCEPOINTS,
            LEOFORCEPOINTS,
            POLLUTIONDARKPOINT,
            TOTALDARKFORCEPOINTS,
            FRACTIONDARKFORCEPOINTS,
            POINTSPASS200,
            POINTSPASS400,
        }
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            ret[T(SaveLoadItem.DARKFORCEPOINTS)] = m_DarkForcePoints;
            ret[T(SaveLoadItem.LEOFORCEPOINTS)] = m_LeoForcePoints;
            ret[T(SaveLoadItem.POLLUTIONDARKPOINT)] = _pollutionDarkPoint;
            ret[T(SaveLoadItem.TOTALDARKFORCEPOINTS)] = _totalDarkForcePoints;
            ret[T(SaveLoadItem.FRACTIONDARKFORCEPOINTS)] = m_fractionalDarkForcePoints;
            ret[T(SaveLoadItem.POINTSPASS200)] = m_PointsHasPassed200;
            ret[T(SaveLoadItem.POINTSPASS400)] = m_PointsHasPassed400;
            return ret;
        }

        /// <summary>
        /// Reloads the global table because a loaded game may not pass through Reset, and
        /// per-period income reads from it. The VFX flag is neither saved nor restored.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            globalTable = Singleton<StaticDataManager>.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            m_DarkForcePoints = System.Convert.ToSingle(data[T(SaveLoadItem.DARKFORCEPOINTS)]);
            m_LeoForcePoints = System.Convert.ToSingle(data[T(SaveLoadItem.LEOFORCEPOINTS)]);
            _pollutionDarkPoint = System.Convert.ToInt32(data[T(SaveLoadItem.POLLUTIONDARKPOINT)]);
            _totalDarkForcePoints = System.Convert.ToSingle(data[T(SaveLoadItem.TOTALDARKFORCEPOINTS)]);
            m_fractionalDarkForcePoints = System.Convert.ToSingle(data[T(SaveLoadItem.FRACTIONDARKFORCEPOINTS)]);
            m_PointsHasPassed200 = System.Convert.ToBoolean(data[T(SaveLoadItem.POINTSPASS200)]);
            m_PointsHasPassed400 = System.Convert.ToBoolean(data[T(SaveLoadItem.POINTSPASS400)]);
        }
    }

    public class DarkForceManager_Scenario2 : DarkForceManager
    {
        /// <summary>
        /// Adds, on top of the base relief income, the temperature change times the
        /// currency-per-degree ratio; for example, a change of 0.5 at ratio 2 gives 1.
        /// </summary>
        public override void OnUpdatePerPeriod()
        {
            base.OnUpdatePerPeriod();

            var temp = WorldManager.Instance.GetDeltaTemperature();
            var ratio = WorldManager.Instance.GlobalTable.CurrencyPerDegree;
            var point = temp * ratio;
            IncreaseDFP(point);
        }

        /// <summary>
        /// Phase 2 pays its reward at once. Phases 3 and 4 play one HUD coin effect per configured
        /// coin and shake the screen, and each coin's value is added only when its effect calls
        /// back.
        /// </summary>
        protected override void OnGamePhaseChange(object sender, GamePhaseChangeEventArgs args)
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            switch (args.current)
            {
                case GamePhase.Phase2:
                    IncreaseDFP(WorldManager.Instance.GlobalTable.EnterP2Currency * WorldManager.Instance.OneCoinValue);
                    break;
                case GamePhase.Phase3:
                    for(int i = 0; i < WorldManager.Instance.GlobalTable.EnterP3Currency; i++)
                    {
                        hud.PlayPhaseChangeCoinEffect(1, OnPhaseChangeEffectOver);
                    }

                    CameraControl.Instance.ShakeScreen(true);
                    break;
                case GamePhase.Phase4:
                    for (int i = 0; i < WorldManager.Instance.GlobalTable.EnterP4Currency; i++)
                    {
                        hud.PlayPhaseChangeCoinEffect(2, OnPhaseChangeEffectOver);
                    }

                    CameraControl.Instance.ShakeScreen(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called as each phase-change coin effect finishes; it adds the value of one coin.
        /// </summary>
        private void OnPhaseChangeEffectOver()
        {
            IncreaseDFP(WorldManager.Instance.OneCoinValue);
        }
    }
}
