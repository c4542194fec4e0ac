using System;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Story sequencer: holds the story flags and, as the game phase rises, queues the scripted
    /// news that show the disaster button (phase 2) and melt the ice (phases 3 and 4). Saved with the game.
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
        }

        public bool IsQueued(TutorialType type)
        {
            return _queued.Contains(type);
        }

        /// <summary>Adds the scripted news of a tutorial type once (the tutorial's steps come from Panel_TutorialObject).</summary>
        public void Queue(TutorialType type)
        {
            if (_queued.Contains(type))
            {
                return;
            }
            _queued.Add(type);
            NewsPopup news = new NewsPopup();
            news.priorityType = SequencePriorityType.MUST_SHOW;
            news.tutorialType = type;
            news.title = string.Empty;
            news.content = string.Empty;
            news.lastTime = 10;
            news.objNames = new List<string>();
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
