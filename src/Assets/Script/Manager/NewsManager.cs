using System.Collections.Generic;
using Assets.Script.UI;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Queues news popups and shows them one at a time once play has started and no panel stops
    /// time: must-show items in the news hint panel (paged with Next), the others in the small
    /// news banner.
    /// </summary>
    public class NewsManager : MonoBehaviour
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
            panel.SetLayout(news.title, news.content, news.imgIndex, news.hostExpression, false, news.tutorialType, news.panelStyle, news.flowTransform, false);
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
            NewsPopup news = PanelNewsList[0];
            if (news.priorityType == SequencePriorityType.MUST_SHOW)
            {
                PanelNewsList.RemoveAt(0);
                Panel_NewsHint panel = UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
                panel.SetLayout(news.title, news.content, news.imgIndex, news.hostExpression, false, news.tutorialType, news.panelStyle, news.flowTransform);
            }
            else if (!IsShowing(UIPanelType.InGame_NewsSmall))
            {
                PanelNewsList.RemoveAt(0);
                Panel_NewsSmall panel = UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
                panel.SetLayout(news.title, news.content, news.imgIndex, news.lastTime, 1, news.panelStyle);
            }
        }

        private static bool IsShowing(UIPanelType type)
        {
            UIPanelBase panel = UIManager.Instance.GetPanel(type);
            return panel != null && panel.gameObject.activeSelf;
        }
    }
}
