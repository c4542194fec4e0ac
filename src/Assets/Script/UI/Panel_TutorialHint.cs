using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Tutorial hint box. It shows the layouts queued in WorldManager.tutorialLayoutOrder (while
    /// maxTutorialLayout allows any), one per click; with none queued it shows the disaster
    /// placing hint (the illegal-place tip after a tap outside the highlighted blocks), which closes once no disaster
    /// is selected.
    /// </summary>
    public class Panel_TutorialHint : UIPanelBase
    {
        public Text hintText;

        [HideInInspector]
        public bool isHideAnimPlayed = true;

        /// <summary>Set by a flow whose next queued layout needs one more unlock once this hint is dismissed.</summary>
        public bool UnlockNext { get; set; }

        private bool _isPlaceHint;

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
            _isPlaceHint = !ShowNextLayout();
            if (_isPlaceHint)
            {
                hintText.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_PlaceDisaster");
            }
            isHideAnimPlayed = false;
            SoundManager.PlaySFX("hud_ingame_hint");
        }

        public override void OnHidePanel()
        {
            isHideAnimPlayed = true;
        }

        void Update()
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (_isPlaceHint && hud != null && !hud.uiDisaterCreator.IsButtonSelected())
            {
                OnClick();
            }
            else if (_isPlaceHint)
            {
                hintText.text = LocalizationManager.Instance.GetText(DisasterManager.Instance.IsShowIllegalPlaceTip ? "LOC_Hint_Content_IllegalPlace" : "LOC_Hint_Content_PlaceDisaster");
            }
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
            _isPlaceHint = false;
            if (!ShowNextLayout())
            {
                isHideAnimPlayed = true;
                UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            }
        }
    }
}
