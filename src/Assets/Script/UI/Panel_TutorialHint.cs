using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Tutorial hint box. It shows the layouts queued in WorldManager.tutorialLayoutOrder (while
    /// maxTutorialLayout allows any), one per click; with none queued it shows the general hint.
    /// </summary>
    public class Panel_TutorialHint : UIPanelBase
    {
        public Text hintText;

        [HideInInspector]
        public bool isHideAnimPlayed = true;

        /// <summary>Set by a flow whose next queued layout needs one more unlock once this hint is dismissed.</summary>
        public bool UnlockNext { get; set; }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_TutorialHint;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
            if (!ShowNextLayout())
            {
                hintText.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Hint_Default");
            }
            isHideAnimPlayed = false;
            SoundManager.PlaySFX("hud_ingame_hint");
        }

        public override void OnHidePanel()
        {
            isHideAnimPlayed = true;
        }

        private bool ShowNextLayout()
        {
            var order = WorldManager.Instance.tutorialLayoutOrder;
            if (order.Count == 0 || WorldManager.Instance.maxTutorialLayout <= 0)
            {
                return false;
            }
            hintText.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Layout_" + order[0]);
            order.RemoveAt(0);
            return true;
        }

        /// <summary>Dismisses the hint: the next queued layout shows, or the panel closes.</summary>
        public void OnClick()
        {
            SoundManager.PlaySFX("hud_ingame_hintdown");
            if (!ShowNextLayout())
            {
                isHideAnimPlayed = true;
                UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            }
        }
    }
}
