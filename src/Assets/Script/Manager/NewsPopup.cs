using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>One queued news popup (NewsManager.PanelNewsList).</summary>
    public class NewsPopup
    {
        public int ID;
        public SequencePriorityType priorityType;
        public TutorialType tutorialType;
        public string title;
        public string content;
        public string affectWorldType;
        public int lastTime;
        public int delayTime;
        public List<string> objNames;
        public int imgIndex;
        public int hostExpression;
        public int panelStyle;
        /// <summary>What the news' flow looks at (a story news' city), or null.</summary>
        public Transform flowTransform;
    }
}
