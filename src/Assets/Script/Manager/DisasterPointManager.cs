/*
 * Keeps the player's disaster gauge and the tokens it yields. Increase adds points, and whenever
 * the gauge reaches the current phase's maximum it converts whole multiples into available and
 * total tokens, keeping the remainder as a progress fraction. Tokens are spent through
 * ReleaseUserDisasterPoints or DecreaseAvailableDisasterCount. Initialize must run first: it
 * subscribes to ability and phase events and calls Reset, which loads the global table row that
 * GetMaxDisasterPoint reads. All fields are saved under integer string keys and restored on load.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.StaticSync;
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using Assets.Script.World;
using Assets.Script.Utilities;
using Assets.Script.I2Language;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 由此类实际上来管理灾害池和灾害达到最大值次数等，来实现关卡状态判定。
    /// </summary>
    public class DisasterPointManager : ISerializableData
    {
        /// <summary>
        /// The numeric values are the save keys produced by T, so renumbering an entry makes old
        /// saves load into the wrong field.
        /// </summary>
        private enum SaveLoadItem
        {
            USERDISASTERPOINT = 0,					// 用户灾害量
            USERDISASTERPOINTPROGRESS = 1,				// 用户灾害进度
            AUTODISASTERPOINT = 2,					// 系统灾害量
            AUTODISASTERPOINTPROGRESS = 3,			// 系统灾害进度
            ABILITYDECREASEMAXDISASTERPOINTNEXT = 0x004,		// 解决异常灾害后会触发的下一次生成灾害的最大值减少
            USERAVAILABLEDISASTERCOUNT = 0x005,		// 用户所拥有灾害次数
            ENABLEINCREASEMENT = 6,		                        // 开关 能否增灾害点
            USERTOTALDISASTERCOUNT = 7, // 灾害点总计
        };

        	public const string SAVE_LOAD_KEY = "DisasterPointManager";

        //! 灾害值
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _userDisasterPoint = 0F;	//! 用户触发灾害增加的灾害值（从0增长到MaxAmount），作为进度条使用
        private float		    _userDisasterPointProgress              = 0F;	//! 用户灾害进度（从0增长到1.0），作为进度条使用

        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _autoDisasterPoint = 0;	//! 系统触发灾害增加的灾害值（从0增长到MaxAmount），作为进度条使用
        private float		    _autoDisasterPointProgress              = 0.0F;	//! 系统灾害进度（从0增长到1.0），作为进度条使用

        private bool 			_abilityDecreaseMaxDisasterPointNext    = false;//! 解决异常灾害后会触发的下一次生成灾害的最大值减少

        private int             _userAvailableDisasterCount             = 0;    //! 用户所拥有灾害次数

        private bool            _enableIncreasement                     = true; //! 开关 能否增灾害

        //! 灾害配置
        private GlobalTableStatic global;

        /// <summary>
        /// Counts the tokens earned through Increase since the last Reset; spending does not lower
        /// it.
        /// </summary>
        private int _userTotalDisasterTokenCount = 0; //! 初始化为起始灾害索引

        public int UserTotalDisasterTokenCount
        {
            get { return _userTotalDisasterTokenCount; }
        }

        /// <summary>
        /// The public setter writes the count directly, without the zero floor that
        /// DecreaseAvailableDisasterCount applies.
        /// </summary>
        public int userAvailableDisasterCount
        {
            get { return _userAvailableDisasterCount; }
            set { _userAvailableDisasterCount = value; }
        }

        public float userDisasterPoint
        {
            get { return _userDisasterPoint; }
        }

        public float userDisasterPointProgress
        {
            get { return _userDisasterPointProgress; }
        }

        public float autoDisasterPointProgress
        {
            get { return _autoDisasterPointProgress; }
        }

        public bool enableIncreasement
        {
            get
            {
                return _enableIncreasement;
            }
            set
            {
                _enableIncreasement = value;
            }
        }

        #region Public functions

        /// <summary>
        /// 用户灾害值增加，如果灾害值达到最大则触发灾害
        /// </summary>
        /// <param name="increased"></param>
        public void Increase(float increased)
        {
            // 非法时，不响应按钮操作
            if (!SequenceManager.Instance.IsDisasterButtonShow ||
                WorldManager.Instance.WorldTemperature < WorldManager.Instance.DisasterBarShowTemperature)
            {
                return;
            }
            // 灾害点暂时被禁用，不增加
            if (!_enableIncreasement)
            {
                return;
            }

            // The maximum depends on the temperature phase, so the point is rebuilt from the
            // stored progress rather than kept as it is. Progress 0.5 under a maximum of 100
            // becomes 50, and it becomes 100 if the phase raises the maximum to 200.
            var maxDisasterPoint = GetMaxDisasterPoint();

            // 更新当前的灾害值，并刷新进度条
            _userDisasterPoint = _userDisasterPointProgress * maxDisasterPoint;
            _userDisasterPoint += increased;

            // Negative amounts lower the gauge but dispatch no event.
            if (increased > 0)
            {
                EventManager.Instance.DispatchEvent(new DisasterPointIncreasedEventArgs(increased));
            }

            // When GameSettings turns off user disaster creation, the gauge is never converted and
            // progress is not written back, so the next call starts again from the old progress.
            if (GameSettings.Instance.userDisaterCreation)
            {
                // 满杯时，灾难球产生，灾难点数重置0，计数器加1
                if (this._userDisasterPoint >= maxDisasterPoint)
                {
                    // Whole multiples become tokens and only the remainder stays. With a maximum
                    // of 100, progress 0.8 and an increase of 150 the point is 230, so 2 tokens
                    // are added, 30 remains and progress becomes 0.3.
                    int count = Mathf.FloorToInt(this._userDisasterPoint / maxDisasterPoint);
                    _userDisasterPoint -= maxDisasterPoint * count;
                    _userAvailableDisasterCount += count;
                    _userTotalDisasterTokenCount += count;

                    // The full event fires only when the count lands on exactly 1, e.g. going from
                    // 0 to 1, not from 0 to 2 or from 1 to 2.
                    if (_userAvailableDisasterCount == 1)
                    {
                        EventManager.Instance.DispatchEvent(new OnDisasterButtonFullArgs());
                    }

                    _abilityDecreaseMaxDisasterPointNext = false;
                }

                _userDisasterPointProgress = this._userDisasterPoint / maxDisasterPoint;
            }
        }

        /// <summary>
        /// 点击选择灾害后调用，减少剩余灾害个数并重置灾害点
        /// </summary>
        public void ReleaseUserDisasterPoints()
        {
            // 重置进度
            _userDisasterPointProgress = 0.0F;
            // Progress is zeroed first, so the point always ends at 0. The count drops by one with
            // no lower bound, so calling this with no tokens makes the count negative.
            var maxDisasterPoint = GetMaxDisasterPoint();
            this._userDisasterPoint = _userDisasterPointProgress * maxDisasterPoint;
            _userAvailableDisasterCount--;
        }

        /// <summary>
        /// 减少此刻的可用灾害个数
        /// </summary>
        /// <param name="count"></param>
        public void DecreaseAvailableDisasterCount(int count)
        {
            // Non-positive counts are ignored and the result is floored at 0, so spending 3 with 2
            // available leaves 0.
            if (count <= 0)
            {
                return;
            }
            _userAvailableDisasterCount -= count;
            if (_userAvailableDisasterCount < 0)
            {
                _userAvailableDisasterCount = 0;
            }
        }

        /// <summary>
        /// 系统触发灾害时，增加灾害进度，对应系统灾害条显示
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="disasterPt"></param>
        public void RaiseDisasterPoint(int sourceId, int disasterPt)
        {

        }

        /// <summary>
        /// 按照一定频率来更新灾害值。
        /// </summary>
        public void OnUpdatePerPeriod()
        {

        }

        public void Initialize()
        {
            EventManager.Instance.OnAbilityGenerated += OnAbilityGenerated;
            EventManager.Instance.OnAbilityDegenerated += OnAbilityDegenerated;
            EventManager.Instance.OnGamePhaseChange += OnGamePhaseChangeInternal;

            Reset();
        }

        public float GetMaxDisasterPoint()
        {
            var maxPoint = InitialMaxDisasterPoint();
            
            return maxPoint;
        }
        private float InitialMaxDisasterPoint()
        {  
            // P1 is both the starting value and the fallback, so any phase other than Phase1 to
            // Phase3 uses the Phase1 gauge length.
            var maxPoint = global.P1DisasterGaugeLength;

            switch (WorldManager.Instance.CurrentTemperaturePhase)
            {
                case TemperaturePhase.Phase1:
                    maxPoint = global.P1DisasterGaugeLength;
                    break;
                case TemperaturePhase.Phase2:
                    maxPoint = global.P2DisasterGaugeLength;
                    break;
                case TemperaturePhase.Phase3:
                    maxPoint = global.P3DisasterGaugeLength;
                    break;
                default:
                    break;
            }
            return maxPoint;
        }

        public void Reset()
        {
            // Reloads the global table row chosen by GlobalTableReadLine. This must come before
            // GetMaxDisasterPoint, which reads global.
            global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            _userDisasterPoint = (float)global.FirstDisasterInitialValue;		                      //! 用户灾害值（从0到MaxAmount））
            _autoDisasterPoint = global.FirstDisasterInitialValue;		                      //! 系统灾害值（从0到MaxAmount））

            _abilityDecreaseMaxDisasterPointNext = false;//! 灾害最大值增量
            float max = GetMaxDisasterPoint();
            _userDisasterPointProgress = _userDisasterPoint / max;		//! 用户灾害进度（从0到1.0）
            _autoDisasterPointProgress = _autoDisasterPoint / max;		//! 系统灾害进度（从0到1.0）

            _userTotalDisasterTokenCount = 0; //! 初始化为起始灾害索引
            _userAvailableDisasterCount = 0;//! 初始化为起始灾害索引
            // 如果起始灾害点就满足情况，那么胡须重新计算灾害点数值和灾害次数
            if (this._userDisasterPoint >= max)
            {
                // A starting value at or over the maximum is converted just as in Increase: 250
                // with a maximum of 100 gives 2 tokens and leaves 50, so progress is 0.5. Unlike
                // Increase, these tokens are not added to the total count.
                int count = Mathf.FloorToInt(this._userDisasterPoint / max);
                _userDisasterPoint -= max * count;
                _userAvailableDisasterCount += count;

                if (_userAvailableDisasterCount == 1)
                {
                    EventManager.Instance.DispatchEvent(new OnDisasterButtonFullArgs());
                }

                _abilityDecreaseMaxDisasterPointNext = false;
            }

            _userDisasterPointProgress = _userDisasterPoint / max;

            _enableIncreasement = true;
        }

        #endregion

        #region Event Listener Methods

        private void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
        {

        }

        private void OnAbilityDegenerated(object sender, AbilityDegenerateEventArgs args)
        {

        }

        /// <summary>
        /// Returns the enum value as a decimal string, e.g. USERAVAILABLEDISASTERCOUNT becomes "5".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        #endregion


        #region ISerializableData implementation

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
        {
            { T(SaveLoadItem.USERDISASTERPOINT), _userDisasterPoint },
	        { T(SaveLoadItem.USERDISASTERPOINTPROGRESS), _userDisasterPointProgress },
	        { T(SaveLoadItem.AUTODISASTERPOINT), _autoDisasterPoint },
	        { T(SaveLoadItem.AUTODISASTERPOINTPROGRESS), _autoDisasterPointProgress },
	        { T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT), _abilityDecreaseMaxDisasterPointNext },
            { T(SaveLoadItem.USERAVAILABLEDISASTERCOUNT), _userAvailableDisasterCount },
            { T(SaveLoadItem.ENABLEINCREASEMENT), _enableIncreasement},
            { T(SaveLoadItem.USERTOTALDISASTERCOUNT), _userTotalDisasterTokenCount},
        };

            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Reset runs first so that global is loaded for later GetMaxDisasterPoint calls. Every
            // saved field then overwrites what Reset computed.
            Reset();

            _abilityDecreaseMaxDisasterPointNext = System.Convert.ToBoolean(data[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)]);
            // Progress and point are restored separately, but Increase rebuilds the point from
            // progress, so the saved progress decides the gauge from the next increase on.
            _userDisasterPointProgress = System.Convert.ToSingle(data[T(SaveLoadItem.USERDISASTERPOINTPROGRESS)]);
            _userDisasterPoint = System.Convert.ToSingle(data[T(SaveLoadItem.USERDISASTERPOINT)]);
            _autoDisasterPointProgress = System.Convert.ToSingle(data[T(SaveLoadItem.AUTODISASTERPOINTPROGRESS)]);
            _autoDisasterPoint = System.Convert.ToInt32(data[T(SaveLoadItem.AUTODISASTERPOINT)]);
            _userAvailableDisasterCount = System.Convert.ToInt32(data[T(SaveLoadItem.USERAVAILABLEDISASTERCOUNT)]);
            _enableIncreasement = System.Convert.ToBoolean(data[T(SaveLoadItem.ENABLEINCREASEMENT)]);
            _userTotalDisasterTokenCount = System.Convert.ToInt32(data[T(SaveLoadItem.USERTOTALDISASTERCOUNT)]);
        }

        private void OnGamePhaseChangeInternal(object sender, GamePhaseChangeEventArgs args)
        {
            // Any game phase change turns increase back on, undoing a disable set through
            // enableIncreasement.
            _enableIncreasement = true;
        }
        #endregion
    }
}
