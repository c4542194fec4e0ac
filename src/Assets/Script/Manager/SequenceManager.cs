using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Story sequencer: holds the story flags and, as the game phase rises, queues the scripted
    /// news that show the disaster button (phase 2) and melt the ice (phases 3 and 4), and the story news of what first
    /// appears (Leo, its rumor and lab, the first reactions, the first automatic disaster, Scenario4's first follower).
    /// Saved with the game.
    /// </summary>
    public class SequenceManager : MonoBehaviour, ISerializableData
    {
        private static SequenceManager _instance;
        public static SequenceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("SequenceManager").AddComponent<SequenceManager>();
                }
                return _instance;
            }
        }

        public bool IsCcsTutorialHappened { get; set; }
        public bool IsDisasterButtonShow { get; set; }

        private readonly List<TutorialType> _queued = new List<TutorialType>();

        /// <summary>The title and content keys of the queued types whose flow shows the news text.</summary>
        private static readonly Dictionary<TutorialType, string[]> _texts = new Dictionary<TutorialType, string[]>
        {
            { TutorialType.CCS_FIRST_APPEAR, new[] { "LOC_Sequence_Title_CCS", "LOC_Sequence_Content_CCS" } },
            { TutorialType.SHOW_DISASTER_BUTTON, new[] { "LOC_Sequence_Title_DisasterButton", "LOC_Sequence_Content_DisasterButton" } },
            { TutorialType.ICEMELT_GREENLAND, new[] { "LOC_News_Title_Disaster_017", "LOC_News_Content_Disaster_017" } },
            { TutorialType.ICELMELT_SOUTHPOLE, new[] { "LOC_News_Title_Disaster_018", "LOC_News_Content_Disaster_018" } },
            { TutorialType.LEO_APPEAR, new[] { "LOC_Sequence_Title_LeoAppear", "LOC_Sequence_Content_LeoAppear" } },
            { TutorialType.COP_APPEAR, new[] { "LOC_Sequence_Title_COP", "LOC_Sequence_Content_COP" } },
            { TutorialType.GOVERNMENT_ACTION_APPEAR, new[] { "LOC_Sequence_Title_GovernmentAction", "LOC_Sequence_Content_GovernmentAction" } },
            { TutorialType.REGION_REQUIREMENT_APPEAR, new[] { "LOC_Sequence_Title_Requirement", "LOC_Sequence_Content_Requirement" } },
        };

        void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        public void Initialize()
        {
            Reset();
        }

        public void Reset()
        {
            IsCcsTutorialHappened = false;
            IsDisasterButtonShow = false;
            _queued.Clear();
        }

        /// <summary>Monthly: queues each phase's scripted news once.</summary>
        public void OnUpdatePerPeriod()
        {
            GamePhase phase = WorldManager.Instance.CurrentGamePhase;
            if (phase >= GamePhase.Phase2 && !IsDisasterButtonShow)
            {
                Queue(TutorialType.SHOW_DISASTER_BUTTON);
            }
            if (phase >= GamePhase.Phase3)
            {
                Queue(TutorialType.ICEMELT_GREENLAND);
            }
            if (phase >= GamePhase.Phase4)
            {
                Queue(TutorialType.ICELMELT_SOUTHPOLE);
            }
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO1)
            {
                CharacterLeo leo = CharacterManager.Instance.Leo;
                AbilityManager abilities = AbilityManager.Instance;
                // The rumor comes a month after Leo's news at the earliest, once an unlocked rumor ability is in Leo's region.
                if (IsQueued(TutorialType.LEO_APPEAR) && leo.ActiveState != CharacterState.Hide && abilities.UnlockedAbilities.Exists(id =>
                    abilities.AbilityDictionary[id].skillType == SkillType.RUMOR_LEO && abilities.AbilityDictionary[id].belongRegionId == leo.GetStayRegionId()))
                {
                    Queue(TutorialType.LEO_RUMOR);
                }
                if (leo.ActiveState != CharacterState.Hide)
                {
                    Queue(TutorialType.LEO_APPEAR);
                }
                if (WorldManager.Instance.PM_GetLeoLabList().Count > 0)
                {
                    Queue(TutorialType.LEO_BUILD_LAB);
                }
                if (DisasterManager.Instance.createdDisaterCount > DisasterManager.Instance.userCreatedDisaterCount)
                {
                    Queue(TutorialType.AUTO_DISASTER);
                }
            }
            WorldManager_Scenario4 world4 = WorldManager.Instance as WorldManager_Scenario4;
            if (world4 != null && world4.PM_LeoFollower_RecordList.Count > 0)
            {
                Queue(TutorialType.LEO_FOLLOWER_CREATE);
            }
        }

        /// <summary>Scenario1: the first summit, government action and regional requirement queue their story news as they start;
        /// its flow looks at the reaction's city.</summary>
        public void OnWorldReactionStart(WorldReactionData reaction)
        {
            TutorialType type = reaction.type == WorldReactionType.COP_VOTE ? TutorialType.COP_APPEAR
                : reaction.type == WorldReactionType.GOVERNMENT_ACTION ? TutorialType.GOVERNMENT_ACTION_APPEAR
                : reaction.type == WorldReactionType.REGION_REQUIREMENT ? TutorialType.REGION_REQUIREMENT_APPEAR : TutorialType.NONE;
            if (type != TutorialType.NONE && ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO1)
            {
                Queue(type, WorldManager.Instance.GetSourceNode(reaction.holdCityId).transform);
            }
        }

        public bool IsQueued(TutorialType type)
        {
            return _queued.Contains(type);
        }

        /// <summary>Adds the scripted news of a tutorial type once (the tutorial's steps come from Panel_TutorialObject);
        /// flowTransform is what its flow looks at.</summary>
        public void Queue(TutorialType type, Transform flowTransform = null)
        {
            if (_queued.Contains(type))
            {
                return;
            }
            _queued.Add(type);
            NewsPopup news = new NewsPopup();
            news.priorityType = SequencePriorityType.MUST_SHOW;
            news.tutorialType = type;
            string[] keys;
            _texts.TryGetValue(type, out keys);
            news.title = keys != null ? LocalizationManager.Instance.GetText(keys[0]) : string.Empty;
            news.content = keys != null ? LocalizationManager.Instance.GetText(keys[1]) : string.Empty;
            news.lastTime = 10;
            news.objNames = new List<string>();
            news.flowTransform = flowTransform;
            NewsManager.Instance.PanelNewsList.Add(news);
        }

        /// <summary>"0" CCS tutorial happened, "1" disaster button shown, "2" names of the news already queued.</summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data["0"] = IsCcsTutorialHappened;
            data["1"] = IsDisasterButtonShow;
            data["2"] = _queued.ConvertAll(t => (object)t.ToString());
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            IsCcsTutorialHappened = Convert.ToBoolean(data["0"]);
            IsDisasterButtonShow = Convert.ToBoolean(data["1"]);
            _queued.Clear();
            var queued = data["2"] as List<object>;
            if (queued != null)
            {
                foreach (object name in queued)
                {
                    _queued.Add((TutorialType)Enum.Parse(typeof(TutorialType), Convert.ToString(name)));
                }
            }
        }
    }
}
