using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Queues news popups and shows them once play has started and no panel stops
    /// time: must-show items first, in the news hint panel (paged with Next), the others in turn
    /// in the small news banner.
    /// </summary>
    public class NewsManager : MonoBehaviour, ISerializableData
    {
        private static NewsManager _instance;
        public static NewsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("NewsManager").AddComponent<NewsManager>();
                }
                return _instance;
            }
        }

        public List<NewsPopup> PanelNewsList = new List<NewsPopup>();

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
            PanelNewsList.Clear();
        }

        public bool HasMustHave()
        {
            return PanelNewsList.Exists(n => n.priorityType == SequencePriorityType.MUST_SHOW);
        }

        /// <summary>Puts the next must-show item in the open news hint panel; false when none is left.</summary>
        public bool OnUpdateMustHave()
        {
            NewsPopup news = PanelNewsList.Find(n => n.priorityType == SequencePriorityType.MUST_SHOW);
            Panel_NewsHint panel = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
            if (news == null || panel == null)
            {
                return false;
            }
            PanelNewsList.Remove(news);
            panel.SetLayout(news.title, news.content, news.imgIndex, news.hostExpression, false, news.tutorialType, news.panelStyle, FlowTarget(news), false);
            return true;
        }

        void Update()
        {
            if (PanelNewsList.Count == 0 || UIManager.Instance == null || WorldManager.Instance == null || TimeManager.Instance == null
                || !WorldManager.Instance.StartRegionChoosed || WorldManager.Instance.IsSequenceStart
                || TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END
                || UIManager.Instance.NeedStopTime())
            {
                return;
            }
            NewsPopup news = PanelNewsList.Find(n => n.priorityType == SequencePriorityType.MUST_SHOW) ?? PanelNewsList[0];
            if (news.priorityType == SequencePriorityType.MUST_SHOW)
            {
                PanelNewsList.Remove(news);
                Panel_NewsHint panel = UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
                panel.SetLayout(news.title, news.content, news.imgIndex, news.hostExpression, false, news.tutorialType, news.panelStyle, FlowTarget(news));
            }
            else if (!IsShowing(UIPanelType.InGame_NewsSmall))
            {
                PanelNewsList.RemoveAt(0);
                Panel_NewsSmall panel = UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
                panel.SetLayout(news.title, news.content, news.imgIndex, news.lastTime, 1, news.panelStyle);
            }
        }

        /// <summary>What the news is about, where its page flies and the camera goes: a story flow's own target, else the first city it names on the globe (a shelter
        /// news names several, a city lost meanwhile as LOC_City_0), or the news list for world news.</summary>
        private static Transform FlowTarget(NewsPopup news)
        {
            if (news.flowTransform != null || news.tutorialType != TutorialType.NONE) return news.flowTransform;
            string city = news.objNames == null ? null : news.objNames.Find(n => n.StartsWith("LOC_City_"));
            if (city == null) return NewsList.Instance.transform;
            string id = Array.Find(city.Substring(9).Split(new[] { ", LOC_City_" }, StringSplitOptions.None), i => i != "0");
            return WorldManager.Instance.GetSourceNode(int.Parse(id)).transform;
        }

        /// <summary>"0" the pending news, each as priority, tutorial type, title, content, last time, picture, host expression, style, object names, the city its flow looks at (0 for none).</summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object> { { "0", PanelNewsList.ConvertAll(n => (object)new List<object> {
                n.priorityType.ToString(), n.tutorialType.ToString(), n.title, n.content, n.lastTime, n.imgIndex, n.hostExpression, n.panelStyle, n.objNames,
                n.flowTransform == null ? 0 : n.flowTransform.GetComponent<SourceNode>().m_sourceId }) } };
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            PanelNewsList.Clear();
            foreach (List<object> n in (List<object>)data["0"])
            {
                PanelNewsList.Add(new NewsPopup { priorityType = (SequencePriorityType)Enum.Parse(typeof(SequencePriorityType), (string)n[0]),
                    tutorialType = (TutorialType)Enum.Parse(typeof(TutorialType), (string)n[1]), title = (string)n[2], content = (string)n[3],
                    lastTime = Convert.ToInt32(n[4]), imgIndex = Convert.ToInt32(n[5]), hostExpression = Convert.ToInt32(n[6]), panelStyle = Convert.ToInt32(n[7]), objNames = ((List<object>)n[8]).ConvertAll(o => (string)o),
                    flowTransform = Convert.ToInt32(n[9]) == 0 ? null : WorldManager.Instance.GetSourceNode(Convert.ToInt32(n[9])).transform });
            }
        }

        private static bool IsShowing(UIPanelType type)
        {
            UIPanelBase panel = UIManager.Instance.GetPanel(type);
            return panel != null && panel.gameObject.activeSelf;
        }
    }
}
