/*
 * Adds scenario-specific handling to the news-hint panel. RealizeTutorialType looks at
 * tutorialType and either opens the tutorial-hint panel, starts a coroutine flow, or just plays a
 * sound. The flows wait on tutorialFlowStep: each wait sets it to zero and yields until OnClickOk
 * raises it. LeoFollowerTutorialFlow guides the player from an intro text through the follower
 * panel into the ability map. While it does, it moves the HUD's ability button and hint under this
 * panel, then restores their parents and this canvas's sorting order.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Script.UI
{
	public class Panel_NewsHint_Scenario4 : Panel_NewsHint
	{
		private int _sequenceIndex = 0;
		/// <summary>
		/// Anchor used to position TutorialPanel for the first step of the follower flow.
		/// </summary>
		public Transform centerTrans;
		public Button continueButton;
		public Button closeButton;
		/// <summary>
		/// Arrow shown only while the chosen ability icon is being pointed at.
		/// </summary>
		public GameObject abilityArrow;
		public GameObject leoFollowerPanel;
		/// <summary>
		/// Mask that stays active during the first two follower steps.
		/// </summary>
		public Image centerMask;
	

		protected override void RealizeTutorialType()
		{
			switch (tutorialType)
			{
				case TutorialType.LEO_FOLLOWER_CREATE:
					// maxTutorialLayout is raised only for the duration of the ShowPanel call, and
					// the layout order holds the single entry 14. After that this panel hides
					// itself.
					HintPanel.SetActive(false);
					NewsPanel.SetActive(false);
					WorldManager.Instance.maxTutorialLayout++;
					WorldManager.Instance.tutorialLayoutOrder.Clear();
					WorldManager.Instance.tutorialLayoutOrder.Add(14);
					Panel_TutorialHint p2 = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
					WorldManager.Instance.maxTutorialLayout--;
					UIManager.Instance.ShowPanel(GetPanelType(), false, false);
					break;
				case TutorialType.CCS_FIRST_APPEAR:
					// IsSequenceStart is set and the background made transparent before the
					// coroutine starts.
					WorldManager.Instance.IsSequenceStart = true;
					BG.color = new Color(0, 0, 0, 0);
					HintPanel.SetActive(false);
					NewsPanel.SetActive(false);
					StartCoroutine(CCSTutorialFlow());
					break;
				case TutorialType.SHOW_DISASTER_BUTTON:
					WorldManager.Instance.IsSequenceStart = true;
					BG.color = new Color(0, 0, 0, 0);
					HintPanel.SetActive(false);
					NewsPanel.SetActive(false);
					StartCoroutine(DisasterTutorialFlow());
					break;
				case TutorialType.ICEMELT_GREENLAND:
					HintPanel.SetActive(false);
					NewsPanel.SetActive(false);
					// FobitDisasterButtonForTutorial is set to true before the sea-level coroutine
					// starts.
					WorldManager.Instance.FobitDisasterButtonForTutorial = true;
					StartCoroutine(SeaLevelRising1());
					break;
				case TutorialType.ICELMELT_SOUTHPOLE:
					HintPanel.SetActive(false);
					NewsPanel.SetActive(false);
					WorldManager.Instance.FobitDisasterButtonForTutorial = true;
					StartCoroutine(SeaLevelRising2());
					break;
				default:
					// Types without a flow only get a sound, chosen by whether this is hint news
					// or big news.
					if(isHintNews)
						SoundManager.PlaySFX("hud_ingame_dialog");
					else
						SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
					break;
			}
		}
		
		protected IEnumerator LeoFollowerTutorialFlow()
		{
			WorldManager_Scenario4 worldManagerIns = WorldManager.Instance as WorldManager_Scenario4;
			// The flow is built around the first city in the follower record list and the region
			// that owns it.
			int choosedCityId = worldManagerIns.PM_LeoFollower_RecordList[0];
			int choosedRegionId = worldManagerIns.GetSourceBelongRegionId(choosedCityId);
			int chooseAbilityId = 0;
			// Picks the first RUMOR_SLOWDOWN_LEO ability in that region whose slowdownLeo is zero.
			// If none matches, chooseAbilityId stays 0 and the flow ends after step 2.
			foreach (LearntAbility item in AbilityManager.Instance.AbilityDictionary.Values)
			{
				if(item.skillType == SkillType.RUMOR_SLOWDOWN_LEO&&item.belongRegionId==choosedRegionId&&item.slowdownLeo==0)
				{
					chooseAbilityId = item.ID;
					break;
				}
			}
			
			SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(choosedCityId);
			// Looks at a point 13 units above the city, at the camera's minimum size.
			CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + Vector3.up * 13, CameraControl.Instance.MinSize, false);
			// Saved so it can be restored once the raised order is no longer needed.
			int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

			Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
			Panel_NewsSmall newsSmall = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
			// A visible small news panel gets a maxLastTime of zero.
			if(newsSmall!=null&&newsSmall.gameObject.activeSelf)
				newsSmall.maxLastTime = 0;

			// The text is not shown until the camera's tutorial move has finished.
			while (CameraControl.Instance.IsInTutorialMoving)
			{
				yield return null;
			}

			BG.color = new Color(0, 0, 0, 0);
			centerMask.gameObject.SetActive(true);
			// Step 1
			TutorialPanel.transform.position = centerTrans.transform.position;
			TutorialPanel.SetActive(true);
			TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_Title");
			continueButton.gameObject.SetActive(true);
			tutorialFlowStep = 0;
			while (tutorialFlowStep == 0)
				yield return null;

			TutorialPanel.SetActive(false);
			continueButton.gameObject.SetActive(false);
			leoFollowerPanel.SetActive(true);
			
			// Step 2
			tutorialFlowStep = 0;
			while (tutorialFlowStep == 0)
				yield return null;
			leoFollowerPanel.SetActive(false);
			BG.color = originalBgColor;
			centerMask.gameObject.SetActive(false);
			if (chooseAbilityId != 0)
			{
				WorldManager.Instance.inAbilityTutorial = true;
				// The button and hint are moved under this panel so they draw above its mask while
				// the player is steered to them.
				_abilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;
				_abilityHints = hud.AbilityHint;
				_abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
				_abilityHints.transform.SetParent(transform.GetComponent<RectTransform>());
				_abilityButton.transform.SetParent(transform.GetComponent<RectTransform>());
				_abilityHints.SetActive(true);
				_abilityHints.transform.Find("arrow").gameObject.SetActive(true);
				TutorialPanel.transform.position = abilityTrans.position;
				TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_EnterInvestmentPage");
				TutorialPanel.SetActive(true);
				
			
				// IsSequenceStart is cleared before waiting for the ability panel to exist and
				// become active.
				WorldManager.Instance.IsSequenceStart = false;
				// Step 3
				while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
				{
					yield return null;
				}
				
				Panel_AbilityMap abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap;
				while (!abilityPanel.gameObject.activeSelf)
				{
					yield return null;
				}
				BG.color = new Color(0, 0, 0, 0);
				// Raised so the tutorial text and arrow draw over the ability panel.
				GetComponent<Canvas>().sortingOrder = highestOrderIndex;
				yield return null;
			
				
				TutorialPanel.SetActive(false);
				TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_Investment");
				// The button and hint go back to their saved parent, keeping world positions.
				_abilityHints.transform.SetParent(_abilityButtonParent, true);
				_abilityButton.transform.SetParent(_abilityButtonParent, true);
				_abilityHints.transform.Find("arrow").gameObject.SetActive(false);
				WorldManager.Instance.inAbilityTutorial = false;
				// Waits for the panel's animation plus one extra frame before switching to the
				// city's region tab. It waits for the tab animation again before selecting the
				// ability.
				while(abilityPanel.IsAnimPlaying())
					yield return null;
				
				yield return null;
				abilityPanel.OnChooseTab(choosedRegionId, true);
				while (abilityPanel.IsAnimPlaying())
				{
					yield return null;
				}
				AbilityIcon abilityIcon = abilityPanel.OnSelectAbility(chooseAbilityId);
				TutorialPanel.transform.position = abilityIcon.transform.position;
				// Offsets the panel 345 right and 70 up in local units from the selected icon.
				TutorialPanel.transform.localPosition = TutorialPanel.transform.localPosition + Vector3.right * 345 + Vector3.up * 70;
				closeButton.gameObject.SetActive(true);
				TutorialPanel.SetActive(true);
				abilityArrow.SetActive(true);
				tutorialFlowStep = 0;
				while(tutorialFlowStep == 0)
					yield return null;

				SoundManager.PlaySFX("hud_ingame_dialogdown");
				abilityArrow.SetActive(false);
				TutorialPanel.SetActive(false);
				BG.color = originalBgColor;
				closeButton.gameObject.SetActive(false);
				GetComponent<Canvas>().sortingOrder = originalPanelSortingOrder;
				yield return null;
				UIManager.Instance.ShowPanel(GetPanelType(), false, false);

				// After the flow closes this panel, the game is left paused.
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
			}
			else
			{
				WorldManager.Instance.IsSequenceStart = false;
				UIManager.Instance.ShowPanel(GetPanelType(), false, false);
			}
			
			
		}

		public override void OnClickOk()
		{
			SoundManager.PlaySFX("hud_ingame_popdown");
			switch (tutorialType)
			{
				// Only these three types advance tutorialFlowStep. Every other type, including
				// those that start flows, hides the panel instead.
				case TutorialType.ICEMELT_GREENLAND:
				case TutorialType.ICELMELT_SOUTHPOLE:
				case TutorialType.LEO_FOLLOWER_CREATE:
					tutorialFlowStep++;
					break;
				default:
					HidePanelNormally();
					break;
			}
		}
	}
}
