/*
 * Runs the scripted tutorial popups. RealizeTutorialType reads tutorialType and either queues a
 * layout id for the tutorial hint panel or starts one of the coroutine flows below. Each flow
 * waits on HUD fade animations, camera moves, game time ticks or player clicks. While it waits, it
 * raises chosen HUD canvases to highestOrderIndex and later restores their saved sorting orders.
 * Clicks reach the flows through the shared tutorialFlowStep counter: a flow sets it to 0 and
 * polls each frame until OnClickOk increments it. Flows log numbered tutorial steps through
 * DataTrackBase, and the main ones end by calling ShowPanel on this panel's own type with false
 * flags.
 */
using DataTrack;
using UnityEngine;
using System.Collections;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Skill;
using System.Collections.Generic;
using Assets.Script.Cameras;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Tutorial variant of Panel_NewsHint that overrides RealizeTutorialType, OnClickOk and several
    /// base flows, so tutorial types run scripted sequences instead of a plain news popup.
    /// </summary>
    public class Panel_NewsHint_Tutorial : Panel_NewsHint
    {
        int _sequenceIndex;

        public GameObject Phase2Panel;
        public GameObject Phase3Panel;
        /// <summary>
        /// Shown in the learn-ability flow after the buy step, while the ability panel's
        /// highlightQuit marks its close control, and hidden once the player clicks through.
        /// </summary>
        public GameObject QuitAbilitPanel;
        /// <summary>
        /// Prompt shown for the buy step of the learn-ability flow, together with the ability
        /// panel's highlightBuy.
        /// </summary>
        public GameObject ClickLearnPanel;

        /// <summary>
        /// Anchor the tutorial panel moves to for the second fog step, while the thermometer arrow
        /// is shown.
        /// </summary>
        public Transform temperatureTrans;
        /// <summary>
        /// Anchor for the tutorial panel whenever centerMask is on, used by the coin, bubble and
        /// fog flows.
        /// </summary>
        public Transform centerTrans;

        /// <summary>
        /// Shown for steps that wait on a click and hidden again once a flow moves past them.
        /// </summary>
        public Button continueButton;
        /// <summary>
        /// Hidden when the disaster operation flow finishes.
        /// </summary>
        public Button closeButton;
        /// <summary>
        /// Points at the tutorial ability icon until the player's first click in the learn-ability
        /// flow.
        /// </summary>
        public GameObject abilityArrow;
        /// <summary>
        /// Spotlight overlay. The coin and bubble flows turn its raycastTarget off while they wait
        /// on a world event (coin gone, bubble cloud gone), so clicks pass through to the world,
        /// and turn it back on afterwards.
        /// </summary>
        public Image centerMask;

        /// <summary>
        /// Source node ids indexed by region id. The fog branch reads entry 1, and FogTutorialFlow
        /// reads the entry for the learnt ability's region, so the list needs an entry at each
        /// region id used.
        /// </summary>
        public List<int> FocusFogCity;

        /// <summary>
        /// Manual map AbilityID into Tutorial's Ability_ID to prevent random cheated ability to show in Tutorial.
        /// </summary>
        private int TutorialChoosedAbilityId_1 = 1101;
        private int TutorialChoosedAbilityId_2 = 1102;

        /// <summary>
        /// The max scale of the center mask. 
        /// </summary>
        public Vector3 DisasterCenterMaskMaxScale = new Vector3(3.0f, 2.5f, 1.0f);
        /// <summary>
        /// How long the center mask's scale from 1 to DisasterCenterMaskMaxScale.
        /// </summary>
        public float DisasterCenterMaskScaleTime = 0.5f;
        /// <summary>
        /// How long of high density bubble cloud last in the 4th disaster tutorial, in sec.    
        /// </summary>
        public float DisasterReleaseWaitTime = 8.0f;
        /// <summary>
        /// How long the player pass during the last disaster tutorial, in sec.    
        /// </summary>
        public float DisasterHintWaitTime = 3.0f;
        /// <summary>
        /// Entry point for a tutorial news item. Coroutine flows get IsSequenceStart set and both
        /// sub panels hidden before they start. Layout-only types raise maxTutorialLayout, append
        /// layout ids and show the tutorial hint panel, then hand this panel straight back.
        /// </summary>
        protected override void RealizeTutorialType()
        {
            // Before any real tutorial starts, an open small news popup or tutorial hint is
            // cleared out of the way.
            if(tutorialType != TutorialType.NONE)
            {
                Panel_NewsSmall smallNews = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
                if (smallNews != null && smallNews.gameObject.activeSelf)
                {
                    // Zeroing maxLastTime cuts a visible small news popup short so it does not
                    // overlap the tutorial.
                    smallNews.maxLastTime = 0;
                }
                Panel_TutorialHint hintPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_TutorialHint) as Panel_TutorialHint;
                // A hint panel that has not played its hide animation is still on screen. If it
                // holds an UnlockNext, the layout count is raised here before OnClick closes it,
                // so that unlock is not dropped when the flag is cleared.
                if(hintPanel != null && !hintPanel.isHideAnimPlayed)
                {
                    if (hintPanel.UnlockNext)
                    {
                        WorldManager.Instance.maxTutorialLayout++;
                        hintPanel.UnlockNext = false;
                    }
                    hintPanel.OnClick();
                }
            }
            
            switch (tutorialType)
            {
                // Flow types set IsSequenceStart first; each coroutine decides when to clear it.
                case TutorialType.LEARN_ABILITY://First learn...
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(LearnAbilityTutorial());
                    break;
                case TutorialType.CCS_FIRST_APPEAR:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(CCSTutorialFlow());
                    break;
                case TutorialType.REDUCE_CCS:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    // Raises maxTutorialLayout once but appends two layout ids, in this order, for
                    // the hint panel shown next.
                    WorldManager.Instance.tutorialLayoutOrder.Add(5);
                    WorldManager.Instance.tutorialLayoutOrder.Add(6);
                    Panel_TutorialHint tempHint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    // A null result means ShowPanel returned no Panel_TutorialHint this frame, so
                    // the coroutine retries one frame later.
                    if (tempHint == null)
                    {
                        StartCoroutine(ReduceCCSTutorial());
                    }
                    else
                    {
                        // UnlockNext is consumed by the preamble of the next RealizeTutorialType
                        // call, which raises maxTutorialLayout again if this hint panel is still
                        // open.
                        tempHint.UnlockNext = true;
                        UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    }
                    break;
                // Coin has no flow in this branch; this panel is handed back at once.
                case TutorialType.COIN_FIRST_APPEAR:
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;
                case TutorialType.BUBBLE_FIRST_APPEAR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(2);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;
                case TutorialType.MONEY_RETURN:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(7);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;
                case TutorialType.BUBBLE_PHASE_CHANGE:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    (WorldManager.Instance as WorldManager_Tutorial).PopupBubbleOnPhaseChange(GamePhase.Phase2);
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;
                case TutorialType.DISASTER_OPERATION_TUTORIAL:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterOperationFlow());
                    break;
                case TutorialType.SHOW_DISASTER_BUTTON:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0, 0, 0, 0);//Prevent black background tween in.
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterTutorialFlow());
                    break;
                case TutorialType.FOG_FIRST_APPEAR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(1);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    // Region 1's entry of FocusFogCity picks the city, and the camera zooms to
                    // MinSize on it while the hint panel explains fog.
                    SourceNode node = WorldManager.Instance.GetRegionDictionary()[1].sourceNodeDictionary[FocusFogCity[1]];
                    CameraControl.Instance.SetCameraLookAt(node.transform.position, CameraControl.Instance.MinSize);
                    break;
                case TutorialType.ICEMELT_GREENLAND:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(SeaLevelRising1());
                    break;
                case TutorialType.ICELMELT_SOUTHPOLE:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(SeaLevelRising2());
                    break;
                // Any other type falls through to the normal popup; hint news stays silent.
                default:
                    if (!isHintNews)
                    {
                        SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    }
                    break;
            }
        }

        /// <summary>
        /// Fallback for REDUCE_CCS when ShowPanel gave no hint panel. It waits one frame, asks for
        /// the panel again, marks UnlockNext on it and hands this panel back.
        /// </summary>
        protected IEnumerator ReduceCCSTutorial()
        {
            yield return null;

            Panel_TutorialHint tempHint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            tempHint.UnlockNext = true;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Learn-ability walkthrough. The steps are: point at the HUD ability button until the
        /// ability map opens (logs 204), click the tutorial ability icon (205), continue past the
        /// description (206), click buy (207), then click close (208). The ability panel's own
        /// actions are invoked by this flow after each click, not by the player directly.
        /// </summary>
        protected IEnumerator LearnAbilityTutorial()
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            // The short delay lets the HUD start its fade before IsFadeInOutAnimPlaying is polled;
            // otherwise the loop could pass before the fade begins.
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            WorldManager.Instance.IsSequenceStart = false;

            // Saved so the sorting order can be restored at the end, after this panel is raised to
            // highestOrderIndex above the ability map.
            int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

            SoundManager.PlaySFX("hud_ingame_hint");
            BG.color = originalBgColor;
            TutorialPanel.transform.position = abilityTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_050");

            //layer up the ability button, hide under popup.
            var tempAbilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;
            var tempAbilityHints = hud.AbilityHint;
            // The original parent and local positions are kept in fields because the button and
            // hints are reparented to this panel and must be put back exactly.
            _abilityButtonParent = tempAbilityButton.transform.parent.GetComponent<RectTransform>();

            _aButtonLocPos = tempAbilityButton.transform.localPosition;
            _aHintLocPos = tempAbilityHints.transform.localPosition;
            _abilityButton = tempAbilityButton;
            _abilityHints = tempAbilityHints;
            
            // Until the ability map opens, both objects live under this panel's RectTransform and
            // draw as part of its canvas.
            tempAbilityHints.transform.SetParent(transform.GetComponent<RectTransform>());
            tempAbilityButton.transform.SetParent(transform.GetComponent<RectTransform>());
            SoundManager.PlaySFX("hud_ingame_hint");

            tempAbilityHints.SetActive(true);
            tempAbilityHints.transform.Find("arrow").gameObject.SetActive(true);

            // Waits for the ability panel to exist and then to become active. The cast assumes it
            // is a Panel_AbilityMap_Tutorial.
            while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
            {
                yield return null;
            }
            Panel_AbilityMap_Tutorial abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap_Tutorial;
            while (!abilityPanel.gameObject.activeSelf)
            {
                yield return null;
            }

            Dictionary<EDataTrackType, object> dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 204);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            // From here this panel sits at highestOrderIndex with a transparent background. The
            // button and hints go back to their parent with world position kept, and then their
            // saved local positions are reapplied.
            BG.color = new Color(0, 0, 0, 0);
            GetComponent<Canvas>().sortingOrder = highestOrderIndex;
            tempAbilityHints.transform.SetParent(_abilityButtonParent, true);
            tempAbilityButton.transform.SetParent(_abilityButtonParent, true);
            tempAbilityHints.transform.Find("arrow").gameObject.SetActive(false);
            tempAbilityButton.transform.localPosition = _aButtonLocPos;
            tempAbilityHints.transform.localPosition = _aHintLocPos;


            // One frame passes before the text changes, so the reparenting and sorting changes
            // take effect first.
            yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            TutorialPanel.SetActive(false);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_051");

            // Waits for the ability map's opening animation so the icon position read next is
            // final.
            while (abilityPanel.IsAnimPlaying())
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            // Uses the fixed tutorial ability id instead of a random one, so the highlighted icon
            // is always the same.
            var abilityIcon = abilityPanel.OnGetAbilityIcon(TutorialChoosedAbilityId_1);
            TutorialPanel.transform.position = abilityIcon.transform.position;
            // The panel is first placed on the icon in world space, then shifted 375 units right
            // in local space so it sits beside the icon.
            TutorialPanel.transform.localPosition += Vector3.right * 375;
            TutorialPanel.SetActive(true);
            abilityArrow.SetActive(true);
            // Flash bar under bar index 1, turned on once the ability is selected.
            GameObject highlight_bar_1 = abilityPanel.BarTransList[1].FindChild("flashBar").gameObject;
            // Each wait resets tutorialFlowStep to 0, so a click counted before the reset does not
            // skip the step.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 205);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            // The player's click only advances the counter; selecting the icon happens here.
            abilityPanel.OnSelectAbility(abilityIcon);
            SoundManager.PlaySFX("hud_ingame_hint");
            TutorialPanel.transform.position = abilityTrans.position;

            // Keeps the vertical position taken from abilityTrans but pins local x to -150.
            Vector3 localPos = TutorialPanel.transform.localPosition;
            localPos.x = -150f;
            TutorialPanel.transform.localPosition = localPos;

            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_052");
            continueButton.gameObject.SetActive(true);
            abilityArrow.SetActive(false);
            highlight_bar_1.SetActive(true);

            // A frame passes before the counter reset, so the click that advanced the previous
            // step has finished being handled.
            yield return null;
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 206);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            SoundManager.PlaySFX("hud_ingame_hint");
            highlight_bar_1.SetActive(false);

            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            // The tutorial panel gives way to the buy prompt; highlightBuy marks the button the
            // next click stands for.
            ClickLearnPanel.SetActive(true);
            abilityPanel.highlightBuy.SetActive(true);
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 207);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            SoundManager.PlaySFX("hud_ingame_hint");
            // The player's click triggers the ability purchase through OnClickActiveButton.
            abilityPanel.OnClickActiveButton();
            ClickLearnPanel.SetActive(false);
            QuitAbilitPanel.SetActive(true);
            abilityPanel.highlightBuy.SetActive(false);
            abilityPanel.highlightQuit.SetActive(true);
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 208);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            // Teardown: the background returns, the ability map closes, the saved sorting order
            // comes back and the hint layout is set before this panel is handed back one frame
            // later.
            BG.color = originalBgColor;
            abilityPanel.highlightQuit.SetActive(false);

            abilityPanel.OnClickClose();
            GetComponent<Canvas>().sortingOrder = originalPanelSortingOrder;
            SetHintLayout(false, true);
            QuitAbilitPanel.SetActive(false);
            yield return null;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Focuses the camera on a coin and keeps the tutorial panel up over centerMask until the
        /// coin object is deactivated.
        /// </summary>
        protected IEnumerator CoinTutorialFlow(GameObject coin)
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
            // The logic pause is applied after the HUD fade and before the camera move.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);

            //set camera to focus coin
            Vector3 coinPosition = coin.transform.position;
            // The coin may still be settling. Its position is sampled each frame until two
            // consecutive frames match exactly; only then is it used as the camera target.
            yield return null;
            while (coinPosition != coin.transform.position)
            {
                coinPosition = coin.transform.position;
                yield return null;
            }

            // Zooms out to MaxSize and waits for the tutorial camera move to finish before showing
            // the prompt.
            CameraControl.Instance.SetCameraLookAt(coin.transform.position, CameraControl.Instance.MaxSize);
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            BG.gameObject.SetActive(false);
            centerMask.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.position;

            TutorialPanel.SetActive(true);
            // With raycasts off the mask lets clicks reach the coin, and the loop below ends when
            // the coin is deactivated.
            centerMask.raycastTarget = false;
            while (coin.activeSelf)
            {
                yield return null;
            }

            centerMask.gameObject.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            HintPanel.SetActive(false);
            centerMask.raycastTarget = true;
            // Clears the sequence flag set by the caller, then hands the panel back.
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Bubble walkthrough for one city. The city's source icon is lifted into the billboard's
        /// button container and the camera is centred above the city. The game runs for one tick,
        /// then the flow waits until the city's bubble cloud is gone. Afterwards the icon, the
        /// disaster canvas order and the forbid flag are put back.
        /// </summary>
        protected IEnumerator BubbleTutorialFlow(SourceNode city)
        {
            // Saved so the flag can be restored to whatever the caller had, not just cleared.
            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;

            Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            SourceIcon icon = billboard.GetSourceIcon(city.m_sourceId);

            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            // SetParent is retried every frame until the parent reads back as the button
            // container, because the move is only trusted once it is seen to stick.
            icon.transform.SetParent(billboard.ButtonContainer.transform);
            yield return null; //Wait for parentchange complete.
            while (icon.transform.parent != billboard.ButtonContainer.transform)
            {
                icon.transform.SetParent(billboard.ButtonContainer.transform);
                yield return null;
            }

            // Pointing the city at the earth centre aligns its up axis with the surface; the
            // camera target is 12 units along that axis above the city.
            city.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            Vector3 bubbleObjPoint = city.transform.position + city.transform.up * 12;

            // Passes the camera's current field of view, so the camera keeps its zoom and only
            // moves.
            CameraControl.Instance.SetCameraLookAt(bubbleObjPoint, CameraControl.Instance.targetCamera.fieldOfView);

            // Runs the game until gameTime advances by at least one unit from the captured value,
            // then pauses it. For example, from 40 it pauses on the first frame that reads 41.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int gameTime = TimeManager.Instance.gameTime;
            while (TimeManager.Instance.gameTime - gameTime < 1)
            {
                yield return null;
            }
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");

            WorldManager.Instance.FobitDisasterButtonForTutorial = true;//the disaster button can block bubble button interactions
            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;
            // The disaster creator canvas goes to the top order while disaster button use is
            // blocked; its previous order is restored after the cloud clears.
            disasterCanvas.sortingOrder = highestOrderIndex;

            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            BG.gameObject.SetActive(false);
            centerMask.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.position;

            TutorialPanel.SetActive(true);
            centerMask.raycastTarget = false;
            // Ends when the city's bubble cloud switches off, however the player achieves that;
            // there is no click step here.
            while (city.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");

            // Returns the icon to the source container with the same retry-until-it-sticks loop.
            icon.transform.SetParent(billboard.SourceContainer.transform);
            yield return null; //Wait for parentchange complete.
            while (icon.transform.parent != billboard.SourceContainer.transform)
            {
                icon.transform.SetParent(billboard.SourceContainer.transform);
                yield return null;
            }

            centerMask.gameObject.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            centerMask.raycastTarget = true;

            disasterCanvas.sortingOrder = disasterSortOrder;
            // The forbid flag and sequence flag are restored one frame after the canvas order.
            yield return null;
            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Fog walkthrough. It runs one game tick, then points the camera at the fog city of the
        /// first learnt ability's region. Three click steps follow: a centred explanation, a
        /// thermometer pointer, and a hint panel with the thermometer shine. The thermometer canvas
        /// is raised for the whole flow.
        /// </summary>
        protected IEnumerator FogTutorialFlow()
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int gameTime = TimeManager.Instance.gameTime;
            while (TimeManager.Instance.gameTime - gameTime < 1)
            {
                yield return null;
            }
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            // Reads the first entry of LearntAbilities, so at least one ability must be learnt;
            // its belongRegionId then indexes both the region dictionary and FocusFogCity.
            LearntAbility tempAbility = AbilityManager.Instance.AbilityDictionary[AbilityManager.Instance.LearntAbilities[0]];
            var city = WorldManager.Instance.GetRegionDictionary()[tempAbility.belongRegionId].sourceNodeDictionary[FocusFogCity[tempAbility.belongRegionId]];
            // Zooms out to MaxSize, then waits for the HUD fade and the camera move before showing
            // the prompt.
            CameraControl.Instance.SetCameraLookAt(city.transform.position, CameraControl.Instance.MaxSize);
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);

            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            // The old order is kept and restored only after the last click.
            tempertureCanvas.sortingOrder = highestOrderIndex;

            // Children are looked up by name under the thermometer; a missing child would throw on
            // .gameObject.
            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim2C").gameObject;
            GameObject arrow = hud.themometerTrans.FindChild("Arrow").gameObject;
            centerMask.gameObject.SetActive(true);
            TutorialPanel.SetActive(true);
            continueButton.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.position;
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_031");
            // First click step: the centred prompt over centerMask.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            // Second step: the mask goes, the background returns and the game drops from
            // LOGIC_PAUSE to GAME_PAUSE while the arrow points at the thermometer.
            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);
            arrow.SetActive(true);
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            TutorialPanel.transform.position = temperatureTrans.position;
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_032");
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            arrow.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            // Third step: the tutorial panel is replaced by the hint panel and the thermometer
            // shine animation.
            HintPanel.SetActive(true);
            PlayAnimation();
            shinAnim.SetActive(true);
            SoundManager.PlaySFX("hud_ingame_hint");

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            // The shine is turned off and the canvas order restored on separate frames before this
            // panel is handed back.
            yield return null;
            shinAnim.SetActive(false);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            yield return null;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            SoundManager.PlaySFX("hud_ingame_hintdown");
        }

        /// <summary>
        /// CCS introduction. The CCS panel's canvas is raised, other in-game panels are handed back
        /// through ShowPanel, and the CCS animator plays. After one hint click, the flow logs two
        /// steps and queues a hint layout.
        /// </summary>
        protected override IEnumerator CCSTutorialFlow()
        {
            SoundManager.PlaySFX("hud_ingame_carbon");
            // Flags the CCS state on the world manager before any waiting starts.
            WorldManager.Instance.IsCCPStart = true;

            int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas ccsCanvas = hud.CCS_panel.transform.GetComponent<Canvas>();
            int ccsSortOrder = ccsCanvas.sortingOrder;
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            // The CCS panel is raised only after the HUD fade, so it is on top while the hint and
            // animation play.
            ccsCanvas.sortingOrder = highestOrderIndex;
            UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Info, false, false);

            yield return null;
            // The one-frame wait lets the panel changes apply before the animation trigger; the
            // 1.5 s delay then lets the animation play before the hint appears.
            hud.CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");
            yield return new WaitForSeconds(1.5f);

            HintPanel.SetActive(true);
            SoundManager.PlaySFX("hud_ingame_dialog");
            PlayAnimation();
            SetHintLayout(true, true);
            yield return null;

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            // One click covers both tracked steps, so 227 and 228 are logged back to back with the
            // same turn number.
            Dictionary<EDataTrackType, object> dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 227);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.Tutorial_Step_ID, 228);
            dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dataDic);

            hud.CCS_arrow.SetActive(false);
            ccsCanvas.sortingOrder = ccsSortOrder;
            yield return null;
            // Marked as happened before the layout is queued, so SequenceManager sees the CCS
            // tutorial as done from this point.
            SequenceManager.Instance.IsCcsTutorialHappened = true;
            HintPanel.SetActive(false);
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Add(3);

            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;

            yield return null;
            BG.gameObject.SetActive(false);
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Disaster button introduction. It runs one game tick, waits for the HUD fade, then shows
        /// the thermometer shine for 2.5 s, a news click step and a hint click step. At the end the
        /// disaster button is shown but left forbidden.
        /// </summary>
        protected override IEnumerator DisasterTutorialFlow()
        {
            var dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 220);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;

            // Same one-tick advance as the other flows: runs until gameTime moves by one unit,
            // then pauses.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int gameTime = TimeManager.Instance.gameTime;
            while (TimeManager.Instance.gameTime - gameTime < 1)
                yield return null;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            //Wait until HUD temperature animation finish.
            while(hud.IsFadeInOutAnimPlaying())
                yield return null;

            yield return new WaitForSeconds(0.5f);
            // Sets the background colour that RealizeTutorialType cleared to transparent for this
            // type.
            BG.color = originalBgColor;
            //Temperature animation.
            tempertureCanvas.sortingOrder = highestOrderIndex;
            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim2C").gameObject;
            shinAnim.SetActive(true);

            // Fixed 2.5 s of shine with the thermometer on top before the news popup takes over.
            yield return new WaitForSeconds(2.5f);

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            shinAnim.SetActive(false);
            tempertureCanvas.sortingOrder = tempertureSortOrder;

            NewsPanel.SetActive(true);
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 221);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            NewsPanel.SetActive(false);
            // The hint layout is switched before its text is set and the panel shown.
            SetHintLayout(true, false);
            TextHintContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_034");
            HintPanel.SetActive(true);
            SoundManager.PlaySFX("hud_ingame_dialog");
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 222);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            // The disaster button appears with FobitDisasterButtonForTutorial set.
            // DisasterOperationFlow clears the flag later, when it points the player at the
            // button.
            hud.PlayChangePhaseAnimation();
            hud.OnShowDisasterButton();
            SequenceManager.Instance.IsDisasterButtonShow = true;
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            HintPanel.SetActive(false);
            SetHintLayout(false, false);
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Disaster operation walkthrough. The player picks a disaster from the raised disaster
        /// creator, and the camera flies to the tutorial block. Two DisasterPanel click steps
        /// follow with the centre mask scaling out and back. Then the flow waits for the disaster
        /// to be placed, lets the game run, and releases the camera.
        /// </summary>
        protected IEnumerator DisasterOperationFlow()
        {
            int regionId = 0;
            regionId = 1;
            // With regionId at 1, the block id comes from candidate index 0.
            WorldManager.Instance.TutorialDisasterBlockId = WorldManager.Instance.TutorialDisasterBlockCandidates[regionId - 1];
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
            // Raised after the HUD fade and restored once the camera reaches the target block.
            disasterCanvas.sortingOrder = highestOrderIndex;
            int gameTime = TimeManager.Instance.gameTime;
            Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;

            SoundManager.PlaySFX("hud_ingame_hint");
            TutorialPanel.transform.position = disasterTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_059");
            // Clearing the flag lets the player use the disaster button that DisasterTutorialFlow
            // showed.
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;
            hud.disaster_arrow.SetActive(true);

            // activeType leaves NONE when the player picks a disaster type in the creator.
            while (hud.uiDisaterCreator.activeType == EDisasterType.NONE)
            {
                yield return null;
            }
            
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 223);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            TutorialPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            hud.disaster_arrow.SetActive(false);
            // A throwaway GameObject gives the block position an up axis facing away from the
            // earth centre; the target is 4 units along it. Only its position is passed on, so it
            // is destroyed right after.
            Block land = WorldManager.Instance.GetBlockDictionary()[WorldManager.Instance.TutorialDisasterBlockId];
            GameObject disasterPoint = new GameObject();
            disasterPoint.transform.position = land.transform.position;
            disasterPoint.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            disasterPoint.transform.position = disasterPoint.transform.position + disasterPoint.transform.up * 4;
            CameraControl.Instance.SetCameraLookAt(disasterPoint.transform.position, CameraControl.Instance.MinSize);
            Destroy(disasterPoint);
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            disasterCanvas.sortingOrder = disasterSortOrder;
            // DisasterPanel is moved to this panel's parent and rendered by the popup camera, so
            // it appears over the world view while this panel's background is hidden.
            DisasterPanel.transform.SetParent(transform.parent);
            DisasterPanel.GetComponent<Canvas>().worldCamera = CameraControl.Instance.popupCamera;
            DisasterPanel.SetActive(true);
            DisasterPanel_0.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 224);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            DisasterPanel_0.SetActive(false);
            SoundManager.PlaySFX("hud_ingame_hint");
            // This local centerMask is the DisasterPanel child named CenterMask, not the field of
            // the same name.
            RectTransform centerMask = DisasterPanel.transform.Find("CenterMask") as RectTransform;
            float fDuration = 0.0f;
            while(true)
            {
                // Scales from one to the max over DisasterCenterMaskScaleTime. For example, with
                // 0.5 s and 0.25 s elapsed, the scale is halfway, (2, 1.75, 1). Lerp clamps t at
                // 1, so the last frame lands on the max before the break.
                centerMask.localScale = Vector3.Lerp(Vector3.one, DisasterCenterMaskMaxScale, fDuration / DisasterCenterMaskScaleTime);
                if (fDuration >= DisasterCenterMaskScaleTime)
                    break;
                fDuration += Time.deltaTime;
                yield return null;
            }
            DisasterPanel_1.SetActive(true);
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 225);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            SoundManager.PlaySFX("hud_ingame_hint");
            DisasterPanel_1.SetActive(false);

            fDuration = 0.0f;
            while (true)
            {
                // The same timing in reverse, shrinking the mask from the max back to one.
                centerMask.localScale = Vector3.Lerp(DisasterCenterMaskMaxScale, Vector3.one, fDuration / DisasterCenterMaskScaleTime);
                if (fDuration >= DisasterCenterMaskScaleTime)
                    break;
                fDuration += Time.deltaTime;
                yield return null;
            }
            DisasterPanel_2.SetActive(true);
            // With the back image hidden, the flow waits until the creator's activeType returns to
            // NONE before moving on.
            DisasterPanel.transform.FindChild("BackImage").gameObject.SetActive(false);
            while (hud.uiDisaterCreator.activeType != EDisasterType.NONE)
            {
                yield return null;
            }
            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 226);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            DisasterPanel.SetActive(false);
            // ShowDisasterHint runs alongside the rest of this flow and queues hint layout 4 after
            // DisasterHintWaitTime seconds.
            StartCoroutine(ShowDisasterHint());
            //Set hint panel to last tutorial, and show it after ShowDisasterHint.
            SetHintLayout(false, true);

            // The game resumes and gameTime is captured as the start of the release wait.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            gameTime = TimeManager.Instance.gameTime;
            disasterCanvas.sortingOrder = disasterSortOrder;
            yield return null;
            //Re-enable the center mask once more than 2 game time units have passed.
            var disasterCenterMask = DisasterPanel.transform.FindChild("CenterMask").gameObject;
            // Waits DisasterReleaseWaitTime game units. For example, starting at gameTime 10 with
            // the 8.0 default, the loop ends at 18, and the mask reactivates from 13 because the
            // integer difference must exceed 2.
            while(TimeManager.Instance.gameTime - gameTime < DisasterReleaseWaitTime)
            {
                if(TimeManager.Instance.gameTime - gameTime > 2 && !disasterCenterMask.gameObject.activeSelf)
                    disasterCenterMask.SetActive(true);
                yield return null;
            }            

            yield return null;
            disasterCanvas.sortingOrder = disasterSortOrder;//Set it back to normal.
            TutorialPanel.SetActive(false);
            closeButton.gameObject.SetActive(false);
            DisasterHintPanel.SetActive(true);
            hud.uiDisaterCreator.ShowHideVisualSomeElements(false);
            HintPanel.SetActive(false);
            DisasterPanel.SetActive(false);
            // Hands camera control back and waits until CameraControl reports no operation in
            // progress.
            CameraControl.Instance.ReleaseCamera(true, true);
            while (CameraControl.Instance.IsInCameraOperation)
            {
                yield return null;
            }
            WorldManager.Instance.IsSequenceStart = false;
            // Resets the creator's activeType after the sequence flag is cleared.
            hud.uiDisaterCreator.activeType = EDisasterType.NONE;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            
        }

        /// <summary>
        /// Delays the hint for the disaster tutorial by DisasterHintWaitTime seconds of scaled
        /// time, then raises maxTutorialLayout, appends layout 4 and shows the tutorial hint panel.
        /// </summary>
        protected IEnumerator ShowDisasterHint()
        {
            yield return new WaitForSeconds(DisasterHintWaitTime);
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Add(4);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
        }

        /// <summary>
        /// First sea-level sequence. It blocks the disaster button, shines the thermometer for 2.5
        /// s and hands over to the camera's sea-level sequence. Once that sequence clears
        /// IsSequenceStart, it shows a news popup, waits for one click and restores the flags.
        /// </summary>
        protected override IEnumerator SeaLevelRising1()
        {
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 230);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            // Saved and restored at the end, so the disaster button returns to its previous state.
            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Panel_NewsSmall smallNews = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            // A visible small news popup is cut short here and again before the big news appears.
            if (smallNews != null && smallNews.gameObject.activeSelf)
            {
                smallNews.maxLastTime = 0;
                SoundManager.PlaySFX("hud_ingame_popup");
            }
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
            // This flow uses the ShinningAnim4C child; the other flows use 2C or 6C.
            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim4C").gameObject;

            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);

            yield return new WaitForSeconds(2.5f);

            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);

            // The camera sequence runs while IsSequenceStart, set by RealizeTutorialType, stays
            // true; the loop waits until it is cleared.
            CameraControl.Instance.StartSeaLevelRisingSequence1();
            while (WorldManager.Instance.IsSequenceStart)
            {
                yield return null;
            }            

            // Set again so the news step counts as part of the sequence until the click below.
            WorldManager.Instance.IsSequenceStart = true;
            yield return null;
            if (smallNews != null && smallNews.gameObject.activeSelf)
            {
                smallNews.maxLastTime = 0;
                SoundManager.PlaySFX("hud_ingame_popup");
            }
            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_017");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_017_Tutorial");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            // Index 4 of backImages is the fixed picture for this news; backImages needs at least
            // five entries.
            NewsEventImage.sprite = backImages[4];
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.Tutorial_Step_ID, 231);
            dic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, dic);

            SoundManager.PlaySFX("hud_ingame_popdown");
            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);

            // After the phase animation starts, the flags are restored, this panel is handed back
            // and ChangingPhase is cleared last.
            hud.PlayChangePhaseAnimation();
            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
            WorldManager.Instance.IsSequenceStart = false;
            SoundManager.PlaySFX("hud_ingame_hintdown");
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            WorldManager.Instance.ChangingPhase = false;
        }

        /// <summary>
        /// Second sea-level sequence. It shines the ShinningAnim6C thermometer child for 2.5 s and
        /// runs the camera's second sea-level sequence. Then it shows a news click step and a hint
        /// click step before the phase animation. IsSequenceStart is left as the camera sequence
        /// set it.
        /// </summary>
        protected override IEnumerator SeaLevelRising2()
        {
            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            // The short delay lets the HUD fade start before it is polled.
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim6C").gameObject;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;

            shinAnim.SetActive(true);

            yield return new WaitForSeconds(2.5f);

            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);

            // One frame passes between hiding the shine and starting the camera sequence.
            yield return null;

            CameraControl.Instance.StartSeaLevelRisingSequence2();
            while (WorldManager.Instance.IsSequenceStart)
            {
                yield return null;
            }
            // The small news popup is looked up only after the camera sequence, when any popup it
            // raised would be showing.
            Panel_NewsSmall smallNews = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (smallNews != null && smallNews.gameObject.activeSelf)
            {
                smallNews.maxLastTime = 0;
            }

            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_018");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_018");
            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            // Index 6 of backImages is used, so the array needs at least seven entries.
            NewsEventImage.sprite = backImages[6];
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint");
            NewsPanel.SetActive(false);

            // Second click step: the hint layout is set, then the hint text and panel are shown.
            SetHintLayout(true, false);
            TextHintContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_037");
            HintPanel.SetActive(true);
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            HintPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            // The 0.2 s gap lets the hint close before the phase animation plays.
            yield return new WaitForSeconds(0.2f);
            hud.PlayChangePhaseAnimation();
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
        }

        /// <summary>
        /// Shows the disaster icon and flame at once, the icon one second later, then fades the
        /// text in at 0.5 alpha per second. From 0 this takes about 2 s; from 0.4 about 1.2 s.
        /// Clamping to exactly 1 is what ends the loop.
        /// </summary>
        private IEnumerator ShowDisasterIcon(Transform disasterIcon, GameObject flame, GameObject icon, CanvasGroup text)
        {
            disasterIcon.gameObject.SetActive(true);
            flame.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            icon.SetActive(true);

            while (text.alpha < 1.0f)
            {
                float _alpha = text.alpha;
                _alpha = _alpha + 0.5f * Time.deltaTime;
                if (_alpha >= 1.0f)
                {
                    _alpha = 1.0f;
                }
                text.alpha = _alpha;
                yield return null;
            }
        }

        /// <summary>
        /// For the seven flow types listed, a click only advances tutorialFlowStep, which the
        /// running coroutine polls. Every other type closes the panel the normal way.
        /// </summary>
        public override void OnClickOk()
        {
            switch (tutorialType)
            {
                case TutorialType.LEARN_ABILITY:
                case TutorialType.CCS_FIRST_APPEAR:
                case TutorialType.FOG_FIRST_APPEAR:
                case TutorialType.DISASTER_OPERATION_TUTORIAL:
                case TutorialType.ICEMELT_GREENLAND:
                case TutorialType.ICELMELT_SOUTHPOLE:
                case TutorialType.SHOW_DISASTER_BUTTON:
                    tutorialFlowStep++;
                    break;
                default:
                    HidePanelNormally();
                    break;
            }
        }
    }
}
