/*
 * Shows the current in-game date for five seconds. OnShowPanel writes TimeManager.GameTime as a
 * short date and starts a coroutine that waits five seconds, then hides the panel through
 * UIManager. The Keep time type leaves game time as it is while the panel is shown.
 */
using System;
using System.Collections;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    public class Panel_ShowTime : UIPanelBase
    {
        public Text timeText;
        public GameObject TopLeft;
        public GameObject BottomRight;
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_ShowTime;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
            timeText.text = TimeManager.Instance.GameTime.ToShortDateString();
            StartCoroutine(HidePanel());
        }

        public override void OnHidePanel()
        {
        }

        IEnumerator HidePanel()
        {
            yield return new WaitForSeconds(5.0f);
            UIManager.Instance.ShowPanel(this.GetPanelType(), false);
        }
    }
}
