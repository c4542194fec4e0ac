/*
 * Manages the Leo characters and the player character on the planet, and is reached as a scene
 * singleton through Instance. Initialize needs WorldManager to exist already, because the new Leo
 * is parented under the planet transform. OnUpdate and OnUpdatePerPeriod then rely on Leo being
 * set. Leo's phase comes from WorldManager's world temperature, and that phase picks Leo's travel
 * and learning intervals. ShowLeo, HideLeo and the Goto methods move Leo between source nodes, log
 * each action to DataTrackBase, and update city events and top news through WorldManager.
 * Serialize and Deserialize store LeoList, Leo, the traveled regions and the hints under
 * integer-string keys.
 */
using System.Collections.Generic;
using DataTrack;
using UnityEngine;
using Assets.Script.Utilities;
using System;
using Assets.Script.Lunar;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.SaveLoad;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using System.Linq;
using Assets.Script.UI;

namespace Assets.Script.Manager {
    public class CharacterManager : MonoBehaviour {
        /// <summary>
        /// Target of SelectCharacterGoto(int), which reads it without a null check and sets it to
        /// null once the move check passes and a source node is found.
        /// </summary>
        private Assets.Script.Data.BaseCharacter _SelectedCharacter;
		/// <summary>
		/// Cloned by _InitilizeLeo for the main Leo and by Deserialize for each extra saved Leo.
		/// </summary>
		public Assets.Script.Data.CharacterLeo LeoPrefab;
		public Assets.Script.Data.CharacterPlayer PlayerPrefab;
		/// <summary>
		/// The main Leo; after Initialize, Reset or Deserialize it is always LeoList[0].
		/// </summary>
		[HideInInspector]
		public Assets.Script.Data.CharacterLeo Leo;
		[HideInInspector]
		public Assets.Script.Data.CharacterPlayer Player;

		public float characterMoveSpeed = 90;

		/// <summary>
		/// ShowLeo compares MovingTimeLeft with this value and takes one move away when they are
		/// equal, so appearing with a full allowance uses one move.
		/// </summary>
		public int LeoMovingLimit = 3;
		public int evilMovingLimit = 3;

		public int LeoTravelMeetPlayerInterval = 5;

		/// <summary>
		/// Read by LeoLearningInterval for phases 1 to 3; phase 0 falls back to 1.
		/// </summary>
		public float LeoLearnInterval1 = 40;
		public float LeoLearnInterval2 = 20;
		public float LeoLearnInterval3 = 10;

		public float LeoTravelInterval1 = 9999;//Not traveled
		public float LeoTravelInterval2 = 20;
		public float LeoTravelInterval3 = 10;

		/// <summary>
		/// Thresholds use strict greater-than: at 17.0 the phase is phase1, because 17.0 is not
		/// above LeoPhase2Temp, while at 17.5 it is phase2.
		/// </summary>
		public float LeoPhase1Temp = 16;
		public float LeoPhase2Temp = 17;
		public float LeoPhase3Temp = 19;
		/// <summary>
		/// Extra Leo instances follow Leo at index 0; their GameObjects are destroyed on Reset.
		/// </summary>
		[HideInInspector]
		public List<Assets.Script.Data.CharacterLeo> LeoList = new List<Assets.Script.Data.CharacterLeo>();
		
		
		/// <summary>
		/// Emptied by Reset and rebuilt from the save data on Deserialize.
		/// </summary>
		public List<int> PlayerTraveledRegion = new List<int>();

		/// <summary>
		/// Stays -1 until ShowLeo or a Leo move records TimeManager's gameTime.
		/// </summary>
		[HideInInspector]
		public int LeoTravelTime = -1;
		public List<string> LeoHintList = new List<string>();


        public Assets.Script.Data.BaseCharacter SelectedCharacter
        {
            get { return _SelectedCharacter; }
            set { _SelectedCharacter = value; }
        }

		/// <summary>
		/// Set by the first instance to run Awake.
		/// </summary>
		private static CharacterManager _instance;
		public static CharacterManager Instance
		{
			get { return _instance; }
		}

		//Stats
		private int _leoKillTime;
		/// <summary>
		/// Counts calls to the parameterless HideLeo only; Reset leaves it unchanged.
		/// </summary>
		public int LeoKillTime
		{
			get { return _leoKillTime; }
		}
		private int _labBuildTime;
		/// <summary>
		/// Increased by SelectLeoGoto on each call that passes its move check while the action mode
		/// is Lab.
		/// </summary>
		public int LabBuildTime
		{
			get { return _labBuildTime; }
		}


		private void Awake()
		{
			// Destroy(this) removes only this duplicate component, and the GameObject stays.
			if (_instance != null)
			{
				Destroy(this);
				return;
			}
			_instance = this;
		}
		public void Initialize()
		{
			_InitilizeLeo();
		}
		/// <summary>
		/// Keeps the main Leo object and resets it in place, so references to Leo stay valid.
		/// </summary>
		public void Reset()
		{
			_ResetLeo();

			PlayerTraveledRegion = new List<int>();
			LeoHintList = new List<string>();
		}
		/// <summary>
		/// Per-period tick; only the hidden Leo's rebirth countdown advances here.
		/// </summary>
		public void OnUpdatePerPeriod()
		{
			_UpdateLeo();
		}

		/// <summary>
		/// Needs Leo to be non-null; only states whose numeric value is above zero get frame
		/// updates.
		/// </summary>
		public void OnUpdate(float deltaTime)
		{
			if (Leo.ActiveState > 0)
				Leo.OnUpdate(deltaTime);
		}

		/// <summary>
		/// Clears the list before the new Leo is created, so the fresh instance becomes the only
		/// entry.
		/// </summary>
		private void _InitilizeLeo()
		{
            LeoList.Clear();
            if (Leo != null)
				Destroy(Leo);
			Leo = Instantiate(LeoPrefab);
			Leo.transform.SetParent(WorldManager.Instance.m_planetEarth);
			Leo.Initialize();
            LeoList.Add(Leo);
        }
		private void _InitilizePlayer()
		{
			if (Player != null)
				Destroy(Player);
			Player = Instantiate(PlayerPrefab);
			Player.transform.SetParent(WorldManager.Instance.m_planetEarth);
			Player.Initialize();
		}

		/// <summary>
		/// Destroys every entry except Leo, then rebuilds the list as just [Leo].
		/// </summary>
		private void _ResetLeo()
		{
			Leo.Reset();
            foreach (var item in LeoList)
            {
                if (item != Leo)
                    Destroy(item.gameObject);
            }
            LeoList.Clear();
            LeoList.Add(Leo);

        }
		private void _ResetPlayer()
		{
			Player.Reset();
		}
		/// <summary>
		/// While Leo is hidden, ReBirthTimeCount goes down by one each period and stops at zero,
		/// never going negative.
		/// </summary>
		private void _UpdateLeo()
		{
			if (Leo.ActiveState == Data.CharacterState.Hide)
			{
				if (Leo.ReBirthTimeCount > 0)
					Leo.ReBirthTimeCount--;

				return;
			}
		}

		private void _UpdatePlayer()
		{
			if (Player.ActiveState == Data.CharacterState.Hide)
				return;
		}
		/// <summary>
		/// True once the world temperature is above LeoPhase1Temp.
		/// </summary>
		public bool LeoShouldActive
		{
			get {
				return LeoCurrentPhase != LeoPhase.phase0;
			}
		}
		
		public LeoPhase LeoCurrentPhase
		{
			get
			{
				float curTemp = WorldManager.Instance.WorldTemperature;

				if (curTemp > LeoPhase3Temp)
				{
					return LeoPhase.phase3;
				}
				else if (curTemp > LeoPhase2Temp)
				{
					return LeoPhase.phase2;
				}
				else if (curTemp > LeoPhase1Temp)
				{
					return LeoPhase.phase1;
				}
				else
				{
					return LeoPhase.phase0;
				}
			}
		}

		/// <summary>
		/// Phase 0 matches no case and returns the default 1; with the defaults, phase2 gives 20
		/// and phase3 gives 10.
		/// </summary>
		public float LeoTravelInterval
		{
			get {
				float interval = 1;
				switch(LeoCurrentPhase)
				{
					case LeoPhase.phase1:
					{
						interval = LeoTravelInterval1;
						break;
					}
					case LeoPhase.phase2:
					{
						interval = LeoTravelInterval2;
						break;
					}
					case LeoPhase.phase3:
					{
						interval = LeoTravelInterval3;
						break;
					}
				}
				return interval;
			}
		}
		public float LeoLearningInterval
		{
			get {
				float interval = 1;
				switch(LeoCurrentPhase)
				{
					case LeoPhase.phase1:
					{
						interval = LeoLearnInterval1;
						break;
					}
					case LeoPhase.phase2:
					{
						interval = LeoLearnInterval2;
						break;
					}
					case LeoPhase.phase3:
					{
						interval = LeoLearnInterval3;
						break;
					}
				}
				return interval;
			}
		}
		

		/// <summary>
		/// The disappearance is logged and the lab city event is removed using the current
		/// StaySourceId, so both must run before the id is set to -1.
		/// </summary>
		public void HideLeo()
		{
			Dictionary<EDataTrackType, System.Object> dta0 = new Dictionary<EDataTrackType, System.Object>();

			dta0.Add(EDataTrackType.LeoDisappear, Leo.StaySourceId);
			dta0.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);

			DataTrackBase.Instance.SetEventLog(EDataTrackType.action, dta0);

			// No sound plays once the game has reached GAME_END.
			if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
				SoundManager.PlaySFXOnCap("item_leo_destroy", "Disasters");

			if (WorldManager.Instance.PM_LeoActionMode == LeoActionMode.Lab)
			{
				WorldManager.Instance.RemoveFromCityEvents(CityEventType.LAB, Leo.StaySourceId);
			}

			_leoKillTime += 1;
			Leo.ActiveState = Data.CharacterState.Hide;
			Leo.StaySourceId = -1;
			Leo.Hide();
		}
		/// <summary>
		/// An index at or beyond the count is ignored. Unlike the parameterless overload, this one
		/// plays no sound, removes no lab event and does not increase LeoKillTime.
		/// </summary>
		public void HideLeo(int index)
		{
			if (LeoList.Count <= index)
				return; 
			Assets.Script.Data.CharacterLeo leo = LeoList[index];
			Dictionary<EDataTrackType, System.Object> dta0 = new Dictionary<EDataTrackType, System.Object>();

			dta0.Add(EDataTrackType.LeoDisappear, leo.StaySourceId);
			dta0.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);

			DataTrackBase.Instance.SetEventLog(EDataTrackType.action, dta0);

			leo.ActiveState = Data.CharacterState.Hide;
			leo.StaySourceId = -1;
			leo.Hide();
		}
		/// <summary>
		/// Caches the static city record on first use, then finds the source node through the
		/// city's region. The spawn point is projected onto a sphere around the earth centre with
		/// radius DistanceFromEarthCenter: a node 12 units from the centre with a radius of 10 is
		/// pulled in to 10 along the same direction.
		/// </summary>
		public void ShowLeo(int sourceId)
		{
			Vector3 spawnPos = Vector3.zero;

			if (!WorldManager.Instance.regionCityTableDic.ContainsKey(sourceId))
			{
				WorldManager.Instance.regionCityTableDic.Add(sourceId, Singleton<StaticDataManager>.GetInstance().Get<RegionCityStatic>(sourceId));
			}
			
			int belongId = WorldManager.Instance.regionCityTableDic[sourceId].BelongRegion;
			Assets.Script.Data.SourceNode realSN = WorldManager.Instance.GetRegionDictionary()[belongId].sourceNodeDictionary[sourceId];

			
			spawnPos = realSN.transform.position;			

			// Exact float comparison; any difference, however small, triggers the projection.
			if ((CameraControl.Instance.EarthCenterPosition - spawnPos).magnitude != Leo.DistanceFromEarthCenter)
				spawnPos = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - spawnPos).normalized * Leo.DistanceFromEarthCenter;

			Leo.transform.position = spawnPos;
			// Reset runs before the target is set, and the target equals the spawn point, so Leo
			// begins at the node it appeared on.
			Leo.Reset();

			Leo.TargetPosition = spawnPos;
			Leo.RealizePosition();

			Leo.ActiveState = Data.CharacterState.MoveTo;
			Leo.SetPreStayId(realSN.m_sourceId);
			LeoTravelTime = TimeManager.Instance.gameTime;
			Leo.currentState = LeoState.NOT_WORK;
			Leo.Show();

			Dictionary<EDataTrackType, System.Object> dta0 = new Dictionary<EDataTrackType, System.Object>();

			dta0.Add(EDataTrackType.LeoAppear, realSN.m_sourceId);
			dta0.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);

			DataTrackBase.Instance.SetEventLog(EDataTrackType.action, dta0);

			// Listeners receive the real source node's id, which was found through the region.
			EventManager.Instance.DispatchEvent(new LeoAppearEventArgs(realSN.m_sourceId));

			// Only a full allowance is reduced, so a Leo that has already moved keeps its
			// remaining count.
			if (Leo.MovingTimeLeft == LeoMovingLimit)
			{
				Leo.MovingTimeLeft -= 1;
			}

			//Add to news list
			AddNewsToHistory();

			//add leo to source node
			WorldManager.Instance.AddtoCityEvents(CityEventType.LEO, sourceId);
            // The city event and the news entry are added after the tracking log and the
            // headlines.
            NewsList.Instance.AddNewsListItem(NewsListType.LEO, sourceId);
        }
		/// <summary>
		/// Adds the appearance headline, then one action headline chosen by the action mode;
		/// Awareness and Terminator share the rising-awareness text. Subclasses may override it.
		/// </summary>
		protected virtual void AddNewsToHistory()
		{
			AddLeoAppToTopNews();
			switch (WorldManager.Instance.PM_LeoActionMode)
			{
                case LeoActionMode.CleanCarbon:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                        break;
                    }
                case LeoActionMode.Awareness:
                case LeoActionMode.Terminator:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                        break;
                    }
                case LeoActionMode.Lab:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                        break;
                    }
            }
        }

		/// <summary>
		/// The city key is built from StaySourceId: an id of 42 gives "LOC_City_42". The item is a
		/// world-wide D-type headline.
		/// </summary>
		protected virtual void AddLeoDisapToTopNews()
		{
			int regionid = Leo.GetStayRegionId();
			var loc = "LOC_City_" + Leo.StaySourceId.ToString();
			var newsList = new List<string>();
			newsList.Add(loc);

			WorldManager.Instance.AddToTopNewsList(regionid, newsList, ENewsType.D, ENamePosition.NONE, ELocType.FOUNDATION_DISAPPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
		}

		protected virtual void AddLeoAppToTopNews()
		{
			int regionid = Leo.GetStayRegionId();
			var loc = "LOC_City_" + Leo.StaySourceId.ToString();
			var newsList = new List<string>();
			newsList.Add(loc);

			WorldManager.Instance.AddToTopNewsList(regionid, newsList, ENewsType.B, ENamePosition.NONE, ELocType.FOUNDATION_APPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
		}

		/// <summary>
		/// Unlike the appearance headline, this is region-scoped and places the name BEHIND.
		/// </summary>
		protected virtual void AddLeoActionToTopNews(Assets.Script.UI.ELocType type)
		{
			int regionid = Leo.GetStayRegionId();
			var loc = "LOC_City_" + Leo.StaySourceId.ToString();
			var newsList = new List<string>();
			newsList.Add(loc);
			WorldManager.Instance.AddToTopNewsList(regionid, newsList, ENewsType.B, ENamePosition.BEHIND, type, ENewsArea.REGION, TimeManager.Instance.GameTime);
		}
		/// <summary>
		/// Finds the city's region as ShowLeo does, but starts from the region's link point instead
		/// of the source node, projected to the player's radius.
		/// </summary>
		public void ShowPlayer(int sourceId)
		{
			Vector3 spawnPos = Vector3.zero;

			if (!WorldManager.Instance.regionCityTableDic.ContainsKey(sourceId))
			{
				WorldManager.Instance.regionCityTableDic.Add(sourceId, Singleton<StaticDataManager>.GetInstance().Get<RegionCityStatic>(sourceId));
			}

			int belongId = WorldManager.Instance.regionCityTableDic[sourceId].BelongRegion;
			Assets.Script.Data.Region regionObj = WorldManager.Instance.GetRegionDictionary()[belongId];


			spawnPos = regionObj.linkPointObject.transform.position;

			if ((CameraControl.Instance.EarthCenterPosition - spawnPos).magnitude != Player.DistanceFromEarthCenter)
				spawnPos = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - spawnPos).normalized * Player.DistanceFromEarthCenter;
		}

		/// <summary>
		/// Uses only the first source node of the region as the destination id, while the position
		/// comes from the region's link point. A region with no nodes leaves id at -1 and returns
		/// without clearing SelectedCharacter.
		/// </summary>
		public void SelectCharacterGoto(int regionId)
		{
			if (SelectedCharacter.MovingTimeLeft <= 0)
				return;
			
			int id = -1;
			Vector3 pos = Vector3.zero;		

			Data.Region regionObj = WorldManager.Instance.GetRegionDictionary()[regionId];

			foreach (var sn in regionObj.sourceNodeDictionary.Values)
			{
				id = sn.m_sourceId;


				pos = regionObj.linkPointObject.transform.position;


				if ((CameraControl.Instance.EarthCenterPosition - pos).magnitude != SelectedCharacter.DistanceFromEarthCenter)
					pos = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - pos).normalized * SelectedCharacter.DistanceFromEarthCenter;

				break;

			}

			if (id == -1)
				return;

			// Choosing the node the character already stays on uses no move, but still clears the
			// selection.
			if (SelectedCharacter.StaySourceId != id)
			{
				SelectedCharacter.SetPreStayId(id);

				SelectedCharacter.TargetPosition = pos;
				SelectedCharacter.RealizePosition();

				SelectedCharacter.MovingTimeLeft -= 1;

				if(SelectedCharacter == Leo)
				{
					LeoTravelTime = TimeManager.Instance.gameTime;
				}

			}
			SelectedCharacter = null;
		}
		/// <summary>
		/// The LEO city event is removed from the old city before the move. After the move check,
		/// headlines and the new LEO event are added even when the target equals the current city
		/// and no move happens.
		/// </summary>
		public void SelectLeoGoto(int cityId)
        {
            if (Leo.MovingTimeLeft <= 0)
                return;
            Dictionary<EDataTrackType, System.Object> dta0 = new Dictionary<EDataTrackType, System.Object>();

            dta0.Add(EDataTrackType.LeoStartMove, cityId);
            dta0.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);

            DataTrackBase.Instance.SetEventLog(EDataTrackType.action, dta0);

            WorldManager.Instance.RemoveFromCityEvents(CityEventType.LEO, Leo.StaySourceId);

			SelectCharacterGoto(Leo, cityId);
			switch (WorldManager.Instance.PM_LeoActionMode)
			{
                case LeoActionMode.CleanCarbon:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                        break;
                    }
                case LeoActionMode.Awareness:
                case LeoActionMode.Terminator:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                        break;
                    }
				case LeoActionMode.Lab:
				{
					AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
					break;
				}
			}

            // LabBuildTime counts calls in Lab mode, not confirmed moves.
            if (WorldManager.Instance.PM_LeoActionMode == LeoActionMode.Lab)
			{
				WorldManager.Instance.AddtoCityEvents(CityEventType.LAB, cityId);
				_labBuildTime += 1;
			}

			WorldManager.Instance.AddtoCityEvents(CityEventType.LEO, cityId);
        }

		/// <summary>
		/// Unlike the region overload, the position comes from the city's own source node. A cityId
		/// of -1 or an empty moving allowance changes nothing.
		/// </summary>
		public void SelectCharacterGoto( Assets.Script.Data.BaseCharacter character, int cityId)
		{
			if (character.MovingTimeLeft <= 0)
				return;
			
			if (cityId == -1)
				return;

			Vector3 pos = Vector3.zero;		

			Assets.Script.Data.SourceNode sn = WorldManager.Instance.GetSourceNode(cityId);

			pos = sn.transform.position;

			if ((CameraControl.Instance.EarthCenterPosition - pos).magnitude != character.DistanceFromEarthCenter)
				pos = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - pos).normalized * character.DistanceFromEarthCenter;
            

			if (character.StaySourceId != cityId)
			{
                character.SetPreStayId(cityId);

                character.TargetPosition = pos;
				character.RealizePosition();

				character.MovingTimeLeft -= 1;

				// Only Leo's moves record the travel time and dispatch LeoTravelEventArgs.
				if(character == Leo)
				{
					LeoTravelTime = TimeManager.Instance.gameTime;
                    EventManager.Instance.DispatchEvent(new LeoTravelEventArgs(cityId));
				}
			}
		}

		/// <summary>
		/// The key is the enum's ordinal as a string: LEOLIST becomes "0" and LEO becomes "3".
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

		/// <summary>
		/// Leo is written twice: as LeoList[0] inside the list and on its own under the LEO key.
		/// </summary>
		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();

			var arry = new List<object>();
			for (int i = 0; i < LeoList.Count; ++i)
            {
                arry.Add(LeoList[i].Serialize(context));
            }
			dic[T(SaveLoadItem.LEOLIST)] = arry;

			dic[T(SaveLoadItem.PLAYERTRAVELEDREGION)] = this.PlayerTraveledRegion;
			dic[T(SaveLoadItem.LEOHINTLIST)] = this.LeoHintList;
			dic[T(SaveLoadItem.LEO)] = this.Leo.Serialize(context);
			return dic;
		}

		/// <summary>
		/// The lists are emptied before filling, and a missing or mistyped entry is treated as
		/// empty. Saved list index 0 is skipped, because the main Leo is restored from the LEO key;
		/// each later entry becomes a newly created and initialized Leo.
		/// </summary>
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			this.PlayerTraveledRegion.Clear();
			var region = data[T(SaveLoadItem.PLAYERTRAVELEDREGION)] as List<object>;
			for (int i = 0; region != null && i < region.Count; ++i)
			{
				this.PlayerTraveledRegion.Add(Convert.ToInt32(region[i]));
			}

			this.LeoHintList.Clear();
			var hints = data[T(SaveLoadItem.LEOHINTLIST)] as List<object>;
			for (int i = 0; hints != null && i < hints.Count; ++i)
			{
                this.LeoHintList.Add((Convert.ToString(hints[i])));
            }

			var characterList = data[T(SaveLoadItem.LEOLIST)] as List<object>;
			this.LeoList.Clear();
			LeoList.Add(Leo);
			for (int i = 1; characterList != null && i < characterList.Count; ++i)
			{
				Assets.Script.Data.CharacterLeo character = Instantiate(LeoPrefab);
				character.transform.SetParent(WorldManager.Instance.m_planetEarth);
				character.Initialize();
				CWDictionary<string, object> d = new CWDictionary<string, object>(characterList[i] as Dictionary<string, object>);
				character.Deserialize(context, d);
				LeoList.Add(character);
			}
			this.Leo.Deserialize(context, new CWDictionary<string, object>(data[T(SaveLoadItem.LEO)] as Dictionary<string, object>));
		}

		/// <summary>
		/// The ordinal values are the save keys, so reordering or inserting members changes which
		/// data older saves map to.
		/// </summary>
		enum SaveLoadItem
		{
			LEOLIST,
			PLAYERTRAVELEDREGION,
            LEOHINTLIST,            
            LEO
		}
	}
}
