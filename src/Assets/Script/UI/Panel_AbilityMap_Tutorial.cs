/*
 * Tutorial version of the ability map, driving two guided hints for fixed ability ids and sending
 * tutorial tracking events. Each hint appears when its ability is selected and can be generated.
 * Two flags mark a hint as done once its ability is learnt, and they are set whenever a hide
 * method runs. Both hints share the highlightBuy object, so each hide method clears it only when
 * the other hint is inactive. Dragging the background is disabled, tabs for locked regions are
 * covered by lock icons, and the tab buttons start greyed and unselected.
 */
using Assets.Script.EventSystem;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Scenario;
using DataTrack;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Script.UI
{
    public class Panel_AbilityMap_Tutorial : Panel_AbilityMap
    {
        /// <summary>
        /// Fixed ability ids the tutorial steps refer to: the second drives the main hint and red
        /// glow, and the third drives the awareness hint and blue glow.
        /// </summary>
        private int TutorialChoosedAbilityId_1 = 1101;
        private int TutorialChoosedAbilityId_2 = 1102;
        private int TutorialChoosedAbilityId_3 = 1301;
        public GameObject lockIconPrefab;

        public GameObject highlightBuy;
        public GameObject highlightQuit;

        public GameObject TutorialHint;
        public GameObject TutorialAwarenessHint;

        /// <summary>
        /// Once true, these stop the matching hint from ever appearing again in this panel
        /// instance.
        /// </summary>
        private bool ShowTutorialHintBefore = false;
        private bool ShowAwarenessTutorialHintBefore = false;

        public override void OnClickTab(int tabId)
        {
            base.OnClickTab(tabId);
        }

        /// <summary>
        /// Sends tutorial step 209 when the main tutorial ability is unlocked, then hides both
        /// hints, which also sets their flags if the abilities are already learnt.
        /// </summary>
        public override void OnShowPanel()
        {
            base.OnShowPanel();

            if (AbilityManager.Instance.UnlockedAbilities.Contains(TutorialChoosedAbilityId_2))
            {
				Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                dic.Add(EDataTrackType.Tutorial_Step_ID, 209);
                dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
				DataTrackBase.Instance.SetEventLog (EDataTrackType.tutorial, dic);
            }
            HideAwarenessTutorial();
            HideTutorial();
        }

        /// <summary>
        /// Sets the hint flags up front for abilities already learnt, so a reopened panel does not
        /// repeat finished hints.
        /// </summary>
        protected override void _initialize()
        {
            base._initialize();

            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_2))
            {
                ShowTutorialHintBefore = true;
            }

            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_3))
            {
                ShowAwarenessTutorialHintBefore = true;
            }

            // set ability pond lock pic
            for (int i = 0; i < tab_center_list.Count; i++)
            {
                Vector3 pos = tab_center_list[i].transform.localPosition;
                GameObject go = Instantiate(lockIconPrefab);
                go.transform.SetParent(MainPanel.transform);
                go.transform.localPosition = pos;
                go.transform.localScale = Vector3.one;

                if (WorldManager.Instance.unlockRegions.Contains((i + 1)))
                {
                    go.SetActive(false);
                }
                else
                {
                    go.SetActive(true);
                }
            }

            // The main hint flashes bar 0 and the awareness hint flashes bar 3, each through its
            // "flashBar" child.
            highlight_bar_2 = BarTransList[0].FindChild("flashBar").gameObject;
            highlight_bar_4 = BarTransList[3].FindChild("flashBar").gameObject;
        }

        /// <summary>
        /// Sends the tracking event before the base handler learns or degenerates the ability. It
        /// sends step 211 for the main ability and step 229 for the awareness ability. Any other
        /// ability is logged by the current learnt count: 2 logs the third-skill event, up to 9 for
        /// the tenth, and other counts send nothing.
        /// </summary>
        public override void OnClickActiveButton()
        {
            if (_selectedIcon.ID == TutorialChoosedAbilityId_2)
            {
				Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                dic.Add(EDataTrackType.Tutorial_Step_ID, 211);
                dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
				DataTrackBase.Instance.SetEventLog (EDataTrackType.tutorial, dic);

            }
            else if (_selectedIcon.ID == TutorialChoosedAbilityId_3)
            {
				Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                dic.Add(EDataTrackType.Tutorial_Step_ID, 229);
                dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
				DataTrackBase.Instance.SetEventLog (EDataTrackType.tutorial, dic);
            }
            else
            {
                EDataTrackType track_eid = EDataTrackType.NONE;

                switch (AbilityManager.Instance.LearntAbilities.Count)
                {
                    case (2): track_eid = EDataTrackType.TUT_Event_S0_Buy3ndSkill;
                        break;
                    case (3): track_eid = EDataTrackType.TUT_Event_S0_Buy4thSkill;
                        break;
                    case (4): track_eid = EDataTrackType.TUT_Event_S0_Buy5thSkill;
                        break;
                    case (5): track_eid = EDataTrackType.TUT_Event_S0_Buy6thSkill;
                        break;
                    case (6): track_eid = EDataTrackType.TUT_Event_S0_Buy7thSkill;
                        break;
                    case (7): track_eid = EDataTrackType.TUT_Event_S0_Buy8thSkill;
                        break;
                    case (8): track_eid = EDataTrackType.TUT_Event_S0_Buy9thSkill;
                        break;
                    case (9): track_eid = EDataTrackType.TUT_Event_S0_Buy10thSkill;
                        break;
                }
                if (track_eid != EDataTrackType.NONE)
                {

                    Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                    dic.Add(EDataTrackType.Tutorial_Step_ID, (int)track_eid);
                    dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                    DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

                }
            }

            // The hints are hidden before base.OnClickActiveButton learns the ability. A hint's
            // done flag is therefore set only by a later hide call, once the ability shows in
            // LearntAbilities.
            if (!ShowTutorialHintBefore)
            {
                HideTutorial();
            }

            if (!ShowAwarenessTutorialHintBefore)
            {
                HideAwarenessTutorial();
            }

            base.OnClickActiveButton();
        }

        /// <summary>
        /// Shows the main hint, with a sound, only when it has not been finished, the main ability
        /// is selected and it can be generated. Selecting anything else hides it. The awareness
        /// hint follows the same rule without a sound.
        /// </summary>
        public override void OnSelectAbility(AbilityIcon abilityIcon)
        {

            if (!ShowTutorialHintBefore && abilityIcon.ID == TutorialChoosedAbilityId_2
                && AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_2))
            {
                SoundManager.PlaySFX("hud_ingame_hint", false);
                ShowTutorial();
            }
            else if (!ShowTutorialHintBefore)
            {
                HideTutorial();
            }

            if (!ShowAwarenessTutorialHintBefore && abilityIcon.ID == TutorialChoosedAbilityId_3
               && AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_3))
            {
                ShowAwarenessTutorial();
            }
            else if (!ShowAwarenessTutorialHintBefore)
            {
                HideAwarenessTutorial();
            }
            base.OnSelectAbility(abilityIcon);
        }

        GameObject highlight_bar_2;
        GameObject highlight_bar_4;

        /// <summary>
        /// Every time it is shown, the main hint also sends tutorial step 210.
        /// </summary>
        private void ShowTutorial()
        {
            highlight_bar_2.SetActive(true);
            TutorialHint.SetActive(true);
            highlightBuy.SetActive(true);
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 210);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);
        }

        /// <summary>
        /// Marks the main hint as done if its ability is learnt. The shared buy highlight stays on
        /// while the awareness hint is still active.
        /// </summary>
        public void HideTutorial()
        {
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_2))
            {
                ShowTutorialHintBefore = true;
            }
            TutorialHint.SetActive(false);

            highlight_bar_2.SetActive(false);

            if (!TutorialAwarenessHint.activeSelf)
            {
                highlightBuy.SetActive(false);
            }
        }

        private void ShowAwarenessTutorial()
        {
            highlightBuy.SetActive(true);

            highlight_bar_4.SetActive(true);

            TutorialAwarenessHint.SetActive(true);
        }

        /// <summary>
        /// Mirrors HideTutorial for the awareness hint; the buy highlight stays on while the main
        /// hint is still active.
        /// </summary>
        public void HideAwarenessTutorial()
        {
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_3))
            {
                ShowAwarenessTutorialHintBefore = true;
            }
            TutorialAwarenessHint.SetActive(false);

            highlight_bar_4.SetActive(false);

            if (!TutorialHint.activeSelf)
            {
                highlightBuy.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the icon refresh. The main ability glows red while it can be generated. The
        /// awareness ability glows blue only when it can be generated and CanShowAwareness is true.
        /// Each glow is switched on only when not already active, and every icon is then refreshed.
        /// </summary>
        protected override void _RefreshIconDisplay()
        {
            foreach (AbilityIcon icon in _viewDic.Values)
            {
                if (icon.ID == TutorialChoosedAbilityId_2)
                {
                    if (AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_2))
                    {
                        if (!icon.redGlow.activeSelf)
                        {
                            icon.redGlow.SetActive(true);
                        }
                    }
                    else
                    {
                        icon.redGlow.SetActive(false);
                    }
                }
                else if (icon.ID == TutorialChoosedAbilityId_3)
                {
                    if (AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_3)
                        && CanShowAwareness)
                    {
                        if (!icon.blueGlow.activeSelf)
                        {
                            icon.blueGlow.SetActive(true);
                        }
                    }
                    else
                    {
                        icon.blueGlow.SetActive(false);
                    }
                }
                icon.RefreshDisplay();
            }
        }
        #region HandleForDrag
        /// <summary>
        /// Empty overrides, so no drag handling runs for the background in this panel.
        /// </summary>
        protected override void OnPanelBgOnBeginDrag(PointerEventData data)
        {

        }

        protected override void OnPanelBgOnDrag(PointerEventData data)
        {

        }

        protected override void OnPanelBgOnEndDrag(PointerEventData data)
        {

        }

        #endregion

        /// <summary>
        /// Resets all six tab buttons to unselected: markers hidden, text grey and text shadows
        /// off.
        /// </summary>
        protected override void InitialButtonState()
        {
            this.FirstSelected.gameObject.SetActive(false);
            this.SecondSelected.gameObject.SetActive(false);
            this.ThirdSelected.gameObject.SetActive(false);
            this.FourthSelected.gameObject.SetActive(false);
            this.FifthSelected.gameObject.SetActive(false);
            this.SixthSelected.gameObject.SetActive(false);

            this.ButtonText_First.color = Color.grey;
            this.ButtonText_Second.color = Color.grey;
            this.ButtonText_Third.color = Color.grey;
            this.ButtonText_Fourth.color = Color.grey;
            this.ButtonText_Fifth.color = Color.grey;
            this.ButtonText_Sixth.color = Color.grey;

            this.ButtonText_First.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Second.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Third.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Fourth.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Fifth.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Sixth.GetComponent<Shadow>().enabled = false;
        }
    }
}
