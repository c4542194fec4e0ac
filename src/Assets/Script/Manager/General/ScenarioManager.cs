/*
 * Keeps the player's scenario progress as a scene singleton. It tracks which scenarios are
 * unlocked and at which difficulties their wins were paid out, and wins still waiting to be paid.
 * It also holds the red planet balance, the current scenario and difficulty, per-scenario play
 * counts, and the last rating and warning prompts. Initialize clears the session fields and then
 * asks SaveLoadManager to load or create a save; Serialize and Deserialize turn the state into a
 * string-keyed dictionary and back. EnterScenario loads a scene and counts the play. OnGameEnd
 * puts a first win into a pending map, and TranslatePrevStar later moves pending wins into the
 * pass record and pays red planets.
 */
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using CodeStage.AntiCheat.ObscuredTypes;
using DataTrack;
using System;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;
using Object = System.Object;

namespace Assets.Script.Manager.General
{
	public class ScenarioManager : MonoBehaviour,ISerializableData
	{
		#region enum
		/// <summary>
		/// Keys of the saved dictionary: T turns each member into its integer value as text, so
		/// member order is the save format, and inserting or reordering members shifts every later
		/// key.
		/// </summary>
		private enum SaveLoadItem
		{
			SCENARIOPASSRECORD,
			PREVPASSEDSCENARIO,
			CURRENTREDPLANETSNUM,
			CURRENTSCENARIOTYPE,
			ISTUTORIALFINISHED,
			DIFFICULTY,
			PLAYCOUNT_SCENARIO_DIFFICULTY,
			LASTRATINGRESULT,
			LASTRATINGTIME,
			LASTNOTIFYWARNINGRESULT,
			LASTNOTIFYWARNINGTIME,
		}
		#endregion

		/// <summary>
		/// Set by the first Awake that runs; a later instance destroys its own GameObject, so
		/// Instance stays null until some Awake has run.
		/// </summary>
		private static ScenarioManager _instance;
		/// <summary>
		/// Scenario to the difficulties whose wins have been paid out. A key with an empty list
		/// means unlocked but not yet passed (see UnLockScenario), while an absent key makes
		/// GetPassDifficulty return null.
		/// </summary>
		private Dictionary<EScenarioType, List<GameDifficulty>> m_ScenarioPassRecord = new Dictionary<EScenarioType, List<GameDifficulty>>();
		/// <summary>
		/// Wins from OnGameEnd that TranslatePrevStar has not yet paid; OnGameEnd only adds a
		/// difficulty found neither here nor in the pass record for that scenario.
		/// </summary>
		private Dictionary<EScenarioType, List<GameDifficulty>> m_PrevPassedScenario = new Dictionary<EScenarioType, List<GameDifficulty>>();
		private EScenarioType _currentScenarioType;
		/// <summary>
		/// Scenario to difficulty to number of EnterScenario calls. It is null until Reset creates
		/// it, and Deserialize merges into it rather than replacing it, so Reset must run first, as
		/// Initialize does.
		/// </summary>
		private Dictionary<EScenarioType, Dictionary<GameDifficulty, int>> _playCount_scenario_difficulty;
		private GameDifficulty _difficulty;
		[HideInInspector]
		public bool lastRatingResult;
		[HideInInspector]
		public DateTime lastRatingTime = DateTime.MinValue;
		[HideInInspector]
		public bool lastNotifyWarningResult;
		[HideInInspector]
		public DateTime lastNotifyWarningTime = DateTime.MinValue;
		private ObscuredInt m_CurrentRedPlanetsNum;
		[HideInInspector]
		public bool isInitialized = false;

		public ScenarioManager()
		{
		}

		#region Public Properties

		public static ScenarioManager Instance
		{
			get { return _instance; }
		}

		public Dictionary<EScenarioType, Dictionary<GameDifficulty, int>> PlayCount_scenario_difficulty
		{
			get { return _playCount_scenario_difficulty; }
		}

		public GameDifficulty Difficulty
		{
			get { return _difficulty; }
			set { this._difficulty = value; }
		}

		public EScenarioType CurrentScenarioType
		{
			get { return this._currentScenarioType; }
			set { this._currentScenarioType = value; }
		}

		public bool IsTutorialFinished { get; set; }

		public bool IsStartNewGame { get; set; }

		/// <summary>
		/// Every assignment, including the += in TranslatePrevStar, logs the new balance as a hard
		/// currency event and saves at once; Deserialize writes the field directly, so loading
		/// triggers neither.
		/// </summary>
		public int CurrentRedPlanetsNum
		{
			get { return m_CurrentRedPlanetsNum; }
			set
			{
				m_CurrentRedPlanetsNum = value;
				//Data Track
				Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
				dic.Add(EDataTrackType.hardCurrencies, value);
				DataTrackBase.Instance.SetEventLog(EDataTrackType.HardCurrency, dic);
				SaveLoadManager.Instance.Save();
			}
		}

		public Dictionary<EScenarioType, List<GameDifficulty>> PrevPassedScenario
		{
			get { return m_PrevPassedScenario; }
		}


		public Dictionary<EScenarioType, List<GameDifficulty>> ScenarioPassRecord
		{
			get { return m_ScenarioPassRecord; }
		}

		public bool IsInScenario { get; private set; }

		#endregion

		#region Unity lifecycle

		/// <summary>
		/// Keeps the first instance as the singleton; a duplicate destroys its whole GameObject and
		/// returns before it can replace _instance.
		/// </summary>
		void Awake()
		{
			if (_instance)
			{
				Destroy(gameObject);
				return;
			}

			_instance = this;
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		#endregion

		#region Public API

		/// <summary>
		/// Reset runs before loading because Deserialize adds play counts into the dictionary Reset
		/// creates. An existing save is loaded, otherwise a new one is started, and only then is
		/// isInitialized set.
		/// </summary>
		public void Initialize()
		{
			Reset();
			if (SaveLoadManager.Instance.IsSaveExist())
			{
				SaveLoadManager.Instance.Load();
			}
			else
			{
				SaveLoadManager.Instance.New();
			}
			isInitialized = true;
		}

		/// <summary>
		/// Clears only the prompt history, current scenario, play counts and IsInScenario. Pass
		/// records, pending wins, red planets, difficulty and the tutorial flag keep their values.
		/// </summary>
		public void Reset()
		{
			lastRatingTime = DateTime.MinValue;
			lastRatingResult = false;
			lastNotifyWarningTime = DateTime.MinValue;
			lastNotifyWarningResult = false;
			this._currentScenarioType = EScenarioType.NONE;
			this._playCount_scenario_difficulty = new Dictionary<EScenarioType, Dictionary<GameDifficulty, int>>();
			IsInScenario = false;
		}

		/// <summary>
		/// A scenario type without a case, such as NONE, loads no scene but still sets IsInScenario
		/// and counts a play. Counts are per scenario and difficulty: the first entry of SCENARIO2
		/// at a difficulty creates the inner map with 1, and the next entry makes it 2. The save is
		/// requested after the scene load.
		/// </summary>
		public void EnterScenario()
		{
			IsInScenario = true;
			switch (_currentScenarioType)
			{
				case EScenarioType.TUTORIAL:
					SceneManager.Instance.LoadScene(ESceneType.TUTORIAL);
					break;
				case EScenarioType.SCENARIO1:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO1);
					break;
				case EScenarioType.SCENARIO2:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO2);
					break;
				case EScenarioType.SCENARIO3:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO3);
					break;
				case EScenarioType.SCENARIO5:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO5);
					break;
				case EScenarioType.SCENARIO4:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO4);
					break;
				case EScenarioType.SCENARIO6:
					SceneManager.Instance.LoadScene(ESceneType.SCENARIO6);
					break;
				case EScenarioType.SCENARIO7:
			        SceneManager.Instance.LoadScene(ESceneType.SCENARIO7);
                    break;
				default:
					break;
			}
			if (_playCount_scenario_difficulty.ContainsKey(_currentScenarioType))
			{
				if (_playCount_scenario_difficulty[_currentScenarioType].ContainsKey(_difficulty))
				{
					_playCount_scenario_difficulty[_currentScenarioType][_difficulty]++;
				}
				else
				{
					_playCount_scenario_difficulty[_currentScenarioType].Add(_difficulty, 1);
				}
			}
			else
			{
				_playCount_scenario_difficulty.Add(_currentScenarioType, new Dictionary<GameDifficulty, int>());
				_playCount_scenario_difficulty[_currentScenarioType].Add(_difficulty, 1);
			}
			SaveLoadManager.Instance.Save();
		}

		/// <summary>
		/// Only clears the flag and returns to the title screen; records and counts are left
		/// unchanged.
		/// </summary>
		public void ExitScenario()
		{
			IsInScenario = false;
			SceneManager.Instance.LoadScene(ESceneType.TITLE_SCREEN);
		}

		/// <summary>
		/// Logs two events of the same scenario-based type, one for completion and one carrying Win
		/// or Lose, each with the difficulty name. A win in a real scenario, at a difficulty
		/// neither paid nor pending, is then stored in the pending map only. Nothing is saved here,
		/// and no red planets are granted until TranslatePrevStar runs.
		/// </summary>
		public void OnGameEnd(bool bWin)
		{
			//数据追踪
			EDataTrackType eDataTrack = (EDataTrackType)(1900 + (int)Instance.CurrentScenarioType);
			Dictionary<EDataTrackType, object> paras = new Dictionary<EDataTrackType, object>();
			paras.Add(EDataTrackType.ScenarioDifficulty, Instance.Difficulty.ToString());
			paras.Add(EDataTrackType.ScenarioEvent, "Complete");
			DataTrackBase.Instance.SetEventLog(eDataTrack, paras);
			// A fresh dictionary is needed because adding the same keys to the first one again
			// would throw.
			paras = new Dictionary<EDataTrackType, object>();
			paras.Add(EDataTrackType.ScenarioDifficulty, Instance.Difficulty.ToString());
			paras.Add(EDataTrackType.ScenarioEvent, bWin ? "Win" : "Lose");
			DataTrackBase.Instance.SetEventLog(eDataTrack, paras);

			if (!bWin)
			{
				return;
			}

			if (CurrentScenarioType == EScenarioType.NONE)
			{
				return;
			}
			// A difficulty already paid or already pending is not added again, so repeated wins
			// are paid only once.
			if (m_ScenarioPassRecord.ContainsKey(CurrentScenarioType) &&
			    m_ScenarioPassRecord[CurrentScenarioType].Contains(Difficulty))
			{
				return;
			}
			if (m_PrevPassedScenario.ContainsKey(CurrentScenarioType) &&
			    m_PrevPassedScenario[CurrentScenarioType].Contains(Difficulty))
			{
				return;
			}
			if (!m_PrevPassedScenario.ContainsKey(CurrentScenarioType))
			{
				m_PrevPassedScenario.Add(CurrentScenarioType, new List<GameDifficulty>());
			}
			m_PrevPassedScenario[CurrentScenarioType].Add(Difficulty);
		}

		/// <summary>
		/// An empty difficulty list marks the scenario as unlocked. An existing key returns without
		/// saving, so its passed difficulties are kept.
		/// </summary>
		public void UnLockScenario(EScenarioType eScenarioType)
		{
			if (m_ScenarioPassRecord.ContainsKey(eScenarioType))
			{
				return;
			}
			m_ScenarioPassRecord.Add(eScenarioType, new List<GameDifficulty>());
			SaveLoadManager.Instance.Save();
		}

		/// <summary>
		/// Moves every pending win into the pass record and sums its reward from the scenario's
		/// config item. For example, pending difficulties 1 and 2 whose reward entries are 3 and 5
		/// add 8. The pending map is then cleared, and a single assignment to CurrentRedPlanetsNum
		/// logs and saves. A separate event logs the gain, even when it is zero.
		/// </summary>
		public void TranslatePrevStar()
		{
			int addNum = 0;
			foreach (var study in m_PrevPassedScenario)
			{
				if (!m_ScenarioPassRecord.ContainsKey(study.Key))
				{
					m_ScenarioPassRecord.Add(study.Key, new List<GameDifficulty>());
				}
				var scenarioItem = ScenarioRedPlanetConfig.Instance.GetItem((int)study.Key);
				var records = m_ScenarioPassRecord[study.Key];
				foreach (GameDifficulty difficulty in study.Value)
				{
					records.Add(difficulty);
					// Difficulty values are taken to start at 1, so difficulty 1 reads element 0
					// of the reward array.
					int index = (int)difficulty - 1;
					addNum += scenarioItem.Earn_Red_Planet_Number[index];
				}
			}
			// Cleared after the loop, since a Dictionary cannot be changed while it is being
			// enumerated.
			m_PrevPassedScenario.Clear();
			CurrentRedPlanetsNum += addNum;

			//Data Track
			Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
			dic.Add(EDataTrackType.scenarioCurrencyGain, addNum);
			DataTrackBase.Instance.SetEventLog(EDataTrackType.ScenarioCurrency, dic);
		}

		/// <summary>
		/// Returns the live list, not a copy, so a caller that changes it changes the saved state.
		/// Null means never unlocked, while an empty list means unlocked but not passed.
		/// </summary>
		public List<GameDifficulty> GetPassDifficulty(EScenarioType type)
		{
			bool bRet = m_ScenarioPassRecord.ContainsKey(type);
			if (!bRet)
			{
				return null;
			}
			else
			{
				return m_ScenarioPassRecord[type];
			}
		}

		#endregion

		#region Save/Load

		/// <summary>
		/// Save key for an item: its enum value as decimal text, so DIFFICULTY becomes "5".
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return "" + (int)item;
		}

		/// <summary>
		/// Both difficulty maps become a dictionary from scenario number as text to a list of
		/// difficulty numbers. Play counts become a list of {K: scenario, V: list of {K:
		/// difficulty, V: count}}, with single-letter keys. Deserialize must read each item back in
		/// the same shape.
		/// </summary>
		public Dictionary<String, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			Dictionary<string, object> dic = new Dictionary<string, object>();
			foreach (var rec in m_ScenarioPassRecord)
			{
				var list = new List<object>();
				foreach (var dif in rec.Value)
				{
					list.Add(Convert.ToInt32(dif));
				}
				dic.Add(Convert.ToInt32(rec.Key).ToString(), list);
			}

			data.Add(T(SaveLoadItem.SCENARIOPASSRECORD), dic);

			var dic2 = new Dictionary<string, object>();
			foreach (var rec in m_PrevPassedScenario)
			{
				var list = new List<object>();
				foreach (var dif in rec.Value)
				{
					list.Add(Convert.ToInt32(dif));
				}
				dic2.Add(Convert.ToInt32(rec.Key).ToString(), list);
			}

			data.Add(T(SaveLoadItem.PREVPASSEDSCENARIO), dic2);

			data.Add(T(SaveLoadItem.CURRENTREDPLANETSNUM), m_CurrentRedPlanetsNum);

			data[T(SaveLoadItem.CURRENTSCENARIOTYPE)] = (int)_currentScenarioType;
			data[T(SaveLoadItem.ISTUTORIALFINISHED)] = IsTutorialFinished;
			// Difficulty is written as a short and read back with Convert.ToInt16, unlike the
			// other enums, which use int.
			data[T(SaveLoadItem.DIFFICULTY)] = (short)_difficulty;

			var listCount = new List<object>();
			foreach (var rec in _playCount_scenario_difficulty)
			{
				var dicCount = new Dictionary<string, object>();
				var list = new List<object>();
				foreach (var typeCount in rec.Value)
				{
					var dicTypeCount = new Dictionary<string, object>();
					dicTypeCount.Add("K", (int)typeCount.Key);
					dicTypeCount.Add("V", typeCount.Value);
					list.Add(dicTypeCount);
				}
				dicCount.Add("K", (int)rec.Key);
				dicCount.Add("V", list);
				listCount.Add(dicCount);
			}

			data[T(SaveLoadItem.PLAYCOUNT_SCENARIO_DIFFICULTY)] = listCount;
			data[T(SaveLoadItem.LASTRATINGRESULT)] = lastRatingResult;
			// ToBinary keeps the DateTime kind along with the ticks, so FromBinary in Deserialize
			// restores the same value; a field that was never set stays at DateTime.MinValue.
			data[T(SaveLoadItem.LASTRATINGTIME)] = lastRatingTime.ToBinary();

			data[T(SaveLoadItem.LASTNOTIFYWARNINGRESULT)] = lastNotifyWarningResult;
			data[T(SaveLoadItem.LASTNOTIFYWARNINGTIME)] = lastNotifyWarningTime.ToBinary();

			return data;
		}

		/// <summary>
		/// Rebuilds both difficulty maps from scratch, so a missing item leaves its map empty, and
		/// reads the red planet count only when it is present. Play counts are merged into the
		/// existing dictionary, with a stored count replacing one already there for the same pair.
		/// </summary>
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			m_ScenarioPassRecord = new Dictionary<EScenarioType, List<GameDifficulty>>();
			if (data.ContainsKey(T(SaveLoadItem.SCENARIOPASSRECORD)))
			{
				var dic = data[T(SaveLoadItem.SCENARIOPASSRECORD)] as Dictionary<string, object>;
				if (dic != null)
					foreach (var rec in dic)
					{
						// Scenario keys were written as number text, so they are parsed back and
						// cast to the enum.
						var eScenarioName = (EScenarioType)Convert.ToInt32(rec.Key);

						var difficulties = new List<GameDifficulty>();
						
						var objDifficulties = rec.Value as List<object>;
						// A value that is not a List<object> yields an empty difficulty list, so
						// the scenario still loads as unlocked.
						for (int i = 0; objDifficulties != null && i < objDifficulties.Count; i++)
						{
							difficulties.Add((GameDifficulty)Convert.ToInt32(objDifficulties[i]));
						}
						m_ScenarioPassRecord.Add(eScenarioName, difficulties);
					}
			}

			m_PrevPassedScenario = new Dictionary<EScenarioType, List<GameDifficulty>>();
			if (data.ContainsKey(T(SaveLoadItem.PREVPASSEDSCENARIO)))
			{
				var dic = data[T(SaveLoadItem.PREVPASSEDSCENARIO)] as Dictionary<string, object>;
				if (dic != null)
					foreach (var rec in dic)
					{
						var eScenarioName = (EScenarioType)Convert.ToInt32(rec.Key);

						var difficulties = new List<GameDifficulty>();

						var objDifficulties = rec.Value as List<object>;
						for (int i = 0; objDifficulties != null && i < objDifficulties.Count; i++)
						{
							difficulties.Add((GameDifficulty)Convert.ToInt32(objDifficulties[i]));
						}
						m_PrevPassedScenario.Add(eScenarioName, difficulties);
					}
			}

			if (data.ContainsKey(T(SaveLoadItem.CURRENTREDPLANETSNUM)))
			{
				m_CurrentRedPlanetsNum = Convert.ToInt32(data[T(SaveLoadItem.CURRENTREDPLANETSNUM)]);
			}

			_currentScenarioType = (EScenarioType)Convert.ToInt32(data[T(SaveLoadItem.CURRENTSCENARIOTYPE)]);
			IsTutorialFinished = Convert.ToBoolean(data[T(SaveLoadItem.ISTUTORIALFINISHED)]);
			_difficulty = (GameDifficulty)Convert.ToInt16(data[T(SaveLoadItem.DIFFICULTY)]);

			// A value that is not a List<object> skips the play count loop entirely.
			var listCount = data[T(SaveLoadItem.PLAYCOUNT_SCENARIO_DIFFICULTY)] as List<object>;
			for (int i = 0; listCount != null && i < listCount.Count; i++)
			{
				var rec = listCount[i] as Dictionary<string, object>;
				var scenario = (EScenarioType)Convert.ToInt32(rec["K"]);
				if (!_playCount_scenario_difficulty.ContainsKey(scenario))
				{
					_playCount_scenario_difficulty.Add(scenario, new Dictionary<GameDifficulty, int>());
				}
				var listPType = rec["V"] as List<object>;
				for (int j = 0; listPType != null && j < listPType.Count; j++)
				{
					var typeCount = listPType[j] as Dictionary<string, object>;
					var difficulty = (GameDifficulty)Convert.ToInt32(typeCount["K"]);
					if (_playCount_scenario_difficulty[scenario].ContainsKey(difficulty))
					{
						_playCount_scenario_difficulty[scenario][difficulty] = Convert.ToInt32(typeCount["V"]);
					}
					else
					{
						_playCount_scenario_difficulty[scenario].Add(difficulty, Convert.ToInt32(typeCount["V"]));
					}
				}
			}

            //避免回退到Balance时用到一个错误值
            if (!DynamicUpdater.Instance.IsJustPassAppUpdate())
            {
                // IsJustPassAppUpdate also stores the new version when it returns true, so the
                // rating and warning fields keep their pre-load values only on the first load
                // after a major app version change.
                this.lastRatingTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.LASTRATINGTIME)]));
                this.lastRatingResult = Convert.ToBoolean(data[T(SaveLoadItem.LASTRATINGRESULT)]);

                // The warning pair is read only when its time key exists, so saves without it
                // still load; the result is then read without its own check.
                if (data.ContainsKey(T(SaveLoadItem.LASTNOTIFYWARNINGTIME)))
                {
                    this.lastNotifyWarningTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.LASTNOTIFYWARNINGTIME)]));
                    this.lastNotifyWarningResult = Convert.ToBoolean(data[T(SaveLoadItem.LASTNOTIFYWARNINGRESULT)]);
                }
            }
        }

		#endregion
	}
}
