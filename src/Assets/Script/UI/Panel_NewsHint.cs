/*
 * Shows in-game news pages and hint dialogs while the game is paused, and runs scripted tutorial
 * sequences. SetLayout picks the red or blue news panel and looks up its child widgets by path. It
 * fills in the text and pictures and chooses the Next or Close button, then RealizeTutorialType
 * either plays an opening sound or starts a tutorial coroutine. Those coroutines work with the
 * HUD, the camera and WorldManager flags, polling IsSequenceStart or tutorialFlowStep every frame
 * until another party changes them. Closing goes through OnClickOk and HidePanelNormally, which
 * may advance to the next queued must-have news, fly the page away or hide the panel; OnHidePanel
 * then resumes time and changes the music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
    public class Panel_NewsHint : UIPanelBase {
        public GameObject RedPanel;
        public GameObject BluePanel;
        public Text TextHintContent;
        public Button HintNextButton;
		public Button HintCloseButton;
		public Image BG;
		public List<Sprite> backImages;
		public List<Sprite> expressionImages;
		public GameObject HintPanel;
		public GameObject TutorialPanel;
		public GameObject DisasterPanel;
		public GameObject DisasterPanel_0;
		public GameObject DisasterPanel_1;
		public GameObject DisasterPanel_2;
		public GameObject DisasterHintPanel;
		public Text TextTutorialContent;
		public Transform disasterTrans;
		public Transform abilityTrans;

		/// <summary>
		/// Set on each SetLayout call to the children of whichever of RedPanel or BluePanel is in
		/// use; the coroutines and animation methods read these cached references.
		/// </summary>
		protected GameObject NewsPanel;
		protected Text TextNewsTitle;
		protected Text TextNewsContent;
		protected Image NewsEventImage;
		protected Image HostFace;
		protected Button NewsButtonClose;
		protected Button NewsButtonNext;

		protected Transform flowTransform;

		/// <summary>
		/// Stored by SetLayout before RealizeTutorialType runs, because that method and OnClickOk
		/// branch on it.
		/// </summary>
		protected TutorialType tutorialType;
		protected Color originalBgColor;
        /// <summary>
        /// Handshake counter for the sea-level coroutines: they reset it to 0 and wait until
        /// OnClickOk increments it.
        /// </summary>
        protected int tutorialFlowStep;

        /// <summary>
        /// The HUD ability button and its hint are temporarily reparented under this panel. These
        /// fields keep the original parent and local positions so OnClickAbilityButton can put both
        /// back.
        /// </summary>
        protected GameObject _abilityButton;
        protected GameObject _abilityHints;
        protected RectTransform _abilityButtonParent;
        protected Vector3 _aButtonLocPos;
        protected Vector3 _aHintLocPos;

		protected int affectId = -1;
		protected bool isHintNews = false;	// true: NewsHint False: BigNews

        /// <summary>
        /// Used as the sorting order given to the HUD thermometer canvas so its shine animation
        /// draws above this panel's overlay.
        /// </summary>
        protected int highestOrderIndex = 7;	// Used to give the highest order.

        public override UIPanelType GetPanelType() {
            return UIPanelType.InGame_NewsHint;
        }

        public override UITimeType GetTimeType() {
            return UITimeType.StopGame;
        }

        public override void OnShowPanel()
		{
			// Captured on every show so that SetLayout, PlayHidePage and OnHidePanel can restore
			// the colour after tutorials make the background transparent.
			originalBgColor = BG.color;
			tutorialType = TutorialType.NONE;

            // GetTimeType returns StopGame here, so only the pause branch runs unless a subclass
            // overrides the time type.
            switch(GetTimeType())
            {
            case UITimeType.StopGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                break;
            case UITimeType.StartGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                break;
            case UITimeType.EndGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                break;
            }
		}

        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                // Resumes the game only when UIManager reports that no other open panel still
                // needs time stopped; otherwise closing this panel would unpause under another
                // panel.
                if (UIManager.Instance.NeedStopTime() == false)
                {
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
                }
            }
            BG.color = originalBgColor;
            ChangeBgm();
        }

        void AddCCSStartToTopNews() {
            // This local shadows the affectId field; the CCS start entry is always added with id 0
            // and no extra data.
            int affectId = 0;
            WorldManager.Instance.AddToTopNewsList(affectId, null, ENewsType.A, ENamePosition.NONE, ELocType.CCS_START, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// The tutorialType parameter shadows the field until it is copied at the end, so the
        /// checks above that point use the caller's value.
        /// </summary>
        public void SetLayout(string title, string content, int pictureId, int hostExpress, bool IsHint = false, TutorialType tutorialType = TutorialType.NONE, int style = 0, Transform flowTransform = null, bool needPlayAnimation = true) {
			int eventColor = 0;
			int numberOfExpression = 3;

			// Red style uses expression row 1 and blue uses row 0, each row holding
			// numberOfExpression sprites. For example, red with hostExpress 2 picks
			// expressionImages[1 * 3 + 2] = index 5, and blue with hostExpress 2 picks index 2.
			// hostExpress is expected to be in the range 0–2.
			if (style == 0) {
				NewsPanel = RedPanel;
				BluePanel.SetActive(false);

				if (RedPanel.activeSelf == false)
					RedPanel.SetActive (true);

				TextNewsTitle = RedPanel.transform.FindChild ("img_mask/titleImage/TitleText").GetComponent<Text> ();
				TextNewsContent = RedPanel.transform.FindChild ("img_mask/DescriptionText").GetComponent<Text> ();
				NewsEventImage = RedPanel.transform.FindChild ("img_mask/outlineImage/NewsImage").GetComponent<Image> ();
				HostFace = RedPanel.transform.FindChild ("img_mask/img_char/img_face").GetComponent<Image> ();
				eventColor = 1;
				HostFace.sprite = expressionImages [eventColor * numberOfExpression + hostExpress];

				NewsButtonNext = RedPanel.transform.FindChild ("ButtonNext").GetComponent<Button> ();
				NewsButtonClose = RedPanel.transform.FindChild ("ButtonClose").GetComponent<Button> ();
			}
			else if (style == 1) {
				NewsPanel = BluePanel;

				if (BluePanel.activeSelf == false)
					BluePanel.SetActive (true);

				RedPanel.SetActive (false);

				TextNewsTitle = BluePanel.transform.FindChild ("img_mask/titleImage/TitleText").GetComponent<Text> ();
				TextNewsContent = BluePanel.transform.FindChild ("img_mask/DescriptionText").GetComponent<Text> ();
				NewsEventImage = BluePanel.transform.FindChild ("img_mask/outlineImage/NewsImage").GetComponent<Image> ();
				HostFace = BluePanel.transform.FindChild ("img_mask/img_char/img_face").GetComponent<Image> ();
				eventColor = 0;
				HostFace.sprite = expressionImages [eventColor * numberOfExpression + hostExpress];

				NewsButtonNext = BluePanel.transform.FindChild ("ButtonNext").GetComponent<Button> ();
				NewsButtonClose = BluePanel.transform.FindChild ("ButtonClose").GetComponent<Button> ();
			}

			// A Next button is offered only for tutorial news while more must-have news is queued.
			// Every other case shows Close, so the chain of queued pages can only be advanced
			// through Next.
			if (tutorialType != TutorialType.NONE && NewsManager.Instance.HasMustHave ()) {
				NewsButtonNext.interactable = true;
				NewsButtonNext.gameObject.SetActive(true);
				NewsButtonClose.gameObject.SetActive(false);
			} else {
				NewsButtonClose.interactable = true;
				NewsButtonNext.gameObject.SetActive(false);
				NewsButtonClose.gameObject.SetActive(true);
			}

			TextNewsTitle.text = title;
			TextNewsContent.text = content;
			TextHintContent.text = content;
            if (tutorialType != TutorialType.NONE) {
                TextTutorialContent.text = content;
            }
            
			// Each new layout resets the hint buttons to Close-only and hides the disaster and
			// tutorial overlays left over from an earlier page.
			SetHintLayout(false);

			if (DisasterPanel != null)
				DisasterPanel.SetActive(false);

			TutorialPanel.SetActive(false);
			BG.gameObject.SetActive(true);
			BG.color = originalBgColor;

			// Hint and news panels are mutually exclusive: IsHint true shows only HintPanel, false
			// shows only the news panel. SetActive is skipped when the state already matches.
			if (IsHint != HintPanel.activeSelf)
				HintPanel.SetActive(IsHint);
			
			if (IsHint == NewsPanel.activeSelf)
				NewsPanel.SetActive(!IsHint);
			
			// A null sprite slot falls back to picture 0; pictureId must still lie inside
			// backImages, or the indexing throws.
			if (backImages[pictureId] != null)
				NewsEventImage.sprite = backImages[pictureId];
			else
				NewsEventImage.sprite = backImages[0];

			this.tutorialType = tutorialType;
			this.flowTransform = flowTransform;
			this.isHintNews = IsHint;

			// Must run after the fields are stored, since it reads tutorialType and isHintNews and
			// may start coroutines that use NewsPanel.
			RealizeTutorialType();

            if (needPlayAnimation)
                PlayAnimation();
        }

		/// <summary>
		/// Each tutorial type hides both visible panels and hands control to a coroutine. CCS and
		/// disaster-button tutorials also make the background transparent and raise
		/// IsSequenceStart. Ordinary news only plays the dialog or popup sound, depending on
		/// whether it is a hint.
		/// </summary>
		protected virtual void RealizeTutorialType() {
            switch (tutorialType)
            {
            case TutorialType.CCS_FIRST_APPEAR:
                WorldManager.Instance.IsSequenceStart = true;
                BG.color = new Color(0f, 0f, 0f, 0f);
                HintPanel.SetActive(false);
                NewsPanel.SetActive(false);
                StartCoroutine(CCSTutorialFlow());
                break;
            case TutorialType.SHOW_DISASTER_BUTTON:
                WorldManager.Instance.IsSequenceStart = true;
                BG.color = new Color(0f, 0f, 0f, 0f);
                HintPanel.SetActive(false);
                NewsPanel.SetActive(false);
                StartCoroutine(DisasterTutorialFlow());
                break;
            case TutorialType.ICEMELT_GREENLAND:
                HintPanel.SetActive(false);
                NewsPanel.SetActive(false);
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
                if (isHintNews == true)
                {
                    SoundManager.PlaySFX("hud_ingame_dialog");
                }
                else
                {
                    SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                }
                break;
            
		}
		}

        /// <summary>
        /// Greenland ice-melt tutorial. It waits for the HUD fade, then flashes the thermometer
        /// above the overlay for 2.5 seconds and runs camera sequence 1 until IsSequenceStart is
        /// cleared elsewhere. Next it shows a localized disaster page with picture 4 and waits for
        /// OnClickOk. Finally it hides the panel and releases the phase-change and disaster-button
        /// locks.
        /// </summary>
        protected virtual IEnumerator SeaLevelRising1()
        {
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            Panel_NewsSmall small = (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall);
            // Sets the small news panel's maxLastTime to 0 at the start and again after the camera
            // sequence.
            if (small != null && small.gameObject.activeSelf) {
                small.maxLastTime = 0;
            }
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim4C").gameObject;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            // The original sorting order is saved so it can be restored after the 2.5-second
            // flash.
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);
            yield return null;

			WorldManager.Instance.IsSequenceStart = true;
			Assets.Script.Cameras.CameraControl.Instance.StartSeaLevelRisingSequence1();

            // Polled every frame; the sequence started on the camera is expected to set
            // IsSequenceStart back to false when it finishes.
            while (WorldManager.Instance.IsSequenceStart)
            {
                yield return null;
            }

            if (small != null && small.gameObject.activeSelf) {
                small.maxLastTime = 0;
            }

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_017");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_017");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            NewsEventImage.sprite = backImages[4];
            PlayAnimation();

            // Blocks here until OnClickOk, which for this tutorial type only increments the step
            // instead of hiding the panel.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            hud.PlayChangePhaseAnimation();
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;
        }

        /// <summary>
        /// Same flow as SeaLevelRising1 for the south-pole melt, with a different shine child,
        /// camera sequence 2, text keys 018 and picture 6.
        /// </summary>
        protected virtual IEnumerator SeaLevelRising2()
        {
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            Panel_NewsSmall small = (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall);
            if (small != null && small.gameObject.activeSelf) {
                small.maxLastTime = 0;
            }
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
            yield return null;

			WorldManager.Instance.IsSequenceStart = true;
			Assets.Script.Cameras.CameraControl.Instance.StartSeaLevelRisingSequence2();

            while (WorldManager.Instance.IsSequenceStart)
            {
               yield return null;
            }

            if (small != null && small.gameObject.activeSelf) {
                small.maxLastTime = 0;
            }

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_018");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_018");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            NewsEventImage.sprite = backImages[6];
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            hud.PlayChangePhaseAnimation();
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;
        }

        /// <summary>
        /// Waits for the HUD fade, then shows the tutorial bubble at abilityTrans. It lifts the
        /// ability button and hint out of the HUD into this panel so they appear above the overlay,
        /// then waits for the ability panel to open.
        /// </summary>
        protected IEnumerator WaitHudAnimation()
        {
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
			WorldManager.Instance.IsSequenceStart = false;

			SoundManager.PlaySFX("hud_ingame_hint");
			BG.color = originalBgColor;
            TutorialPanel.transform.position = abilityTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_UI_Hint_StartPhase");

            // Wait until click ability button here.
            _abilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;
            _abilityHints = hud.AbilityHint;
            _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
            // Local positions must be saved before SetParent, because after reparenting they are
            // relative to this panel instead of the HUD container.
            _aButtonLocPos = _abilityButton.transform.localPosition;
            _aHintLocPos = _abilityHints.transform.localPosition;

            _abilityHints.transform.SetParent(this.transform.GetComponent<RectTransform>());
            _abilityButton.transform.SetParent(this.transform.GetComponent<RectTransform>());
            _abilityHints.SetActive(true);
            _abilityHints.transform.Find("arrow").gameObject.SetActive(true);
            StartCoroutine(OnClickAbilityButton());
        }

        /// <summary>
        /// Pauses game logic, plays the CCS animation on the HUD, and after one second clears the
        /// sequence flag, records that the tutorial happened, hides this panel and posts the CCS
        /// start to the top news list.
        /// </summary>
        protected virtual IEnumerator CCSTutorialFlow()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);

            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
			SoundManager.PlaySFX("hud_ingame_carbon");
            WorldManager.Instance.IsCCPStart = true;
            hud.CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");
            yield return new WaitForSeconds(1f);

            WorldManager.Instance.IsSequenceStart = false;
            SequenceManager.Instance.IsCcsTutorialHappened = true;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            AddCCSStartToTopNews();
        }

        /// <summary>
        /// Pauses logic, plays the phase-change animation, and after one second reveals the HUD
        /// disaster button, records it as shown and hides this panel.
        /// </summary>
        protected virtual IEnumerator DisasterTutorialFlow()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            hud.PlayChangePhaseAnimation();
            yield return new WaitForSeconds(1f);

            hud.OnShowDisasterButton();
            WorldManager.Instance.IsSequenceStart = false;
            SequenceManager.Instance.IsDisasterButtonShow = true;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Polls each frame until UIManager returns an ability panel. It then restores the button
        /// and hint to their saved parent. SetParent keeps world positions, so the saved local
        /// positions are reapplied explicitly. Finally it hides this panel and pauses the game.
        /// </summary>
        protected IEnumerator OnClickAbilityButton()
        {
            while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
            {
                yield return null;
            }

            TutorialPanel.SetActive(false);
            _abilityHints.transform.SetParent(_abilityButtonParent, true);
            _abilityButton.transform.SetParent(_abilityButtonParent, true);
            _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
            _abilityButton.transform.localPosition = _aButtonLocPos;
            _abilityHints.transform.localPosition = _aHintLocPos;
            SetHintLayout(false);
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
        }

        /// <summary>
        /// Play alone would leave a clip that is already running at its current time, so every
        /// state is rewound to 0 to restart the open animation from the beginning.
        /// </summary>
        protected void PlayAnimation() {
			if (NewsPanel.activeSelf) {
				Animation panelAnim = NewsPanel.GetComponent<Animation> ();
				panelAnim.Play ();

				foreach (AnimationState info in panelAnim) {
					info.time = 0;
				}
			}

			if (HintPanel.activeSelf) {
				Animation panelAnim = HintPanel.GetComponent<Animation> ();
				panelAnim.Play ();

				foreach (AnimationState info in panelAnim) {
					info.time = 0;
				}
			}
        }

        /// <summary>
        /// Local style codes here are 1 for blue and 2 for red, not the SetLayout values. The
        /// current page shifts out, then after 0.2 seconds OnUpdateMustHave reports whether another
        /// must-have page follows. The shift-in plays only if the same coloured panel is still
        /// active. With no page left, the panel hides and the camera moves to flowTransform if one
        /// is set.
        /// </summary>
        protected IEnumerator PlayNextAnimation() {
			int style = 0;

			if (BluePanel.activeSelf) {
                style = 1;
				Animation newsAnim = BluePanel.GetComponent<Animation> ();
				newsAnim.Play ("anim_newspane_blue_shift_out");
			}
			else if (RedPanel.activeSelf) {
                style = 2;
				Animation newsAnim = RedPanel.GetComponent<Animation> ();
				newsAnim.Play ("anim_newspane_red_shift_out");
			}
			
			// Both buttons stay disabled through the transition; SetLayout is what sets one of
			// them interactable again.
			NewsButtonClose.interactable = false;
			NewsButtonNext.interactable = false;
			yield return new WaitForSeconds (0.2f);

			bool show = NewsManager.Instance.OnUpdateMustHave ();

			if (BluePanel.activeSelf) {
				if (style == 1)
				{
					Animation newsAnim = BluePanel.GetComponent<Animation> ();
					newsAnim.Play ("anim_newspane_blue_shift_in");
				}
			}
			else if (RedPanel.activeSelf) {
				if (style == 2) {
					Animation newsAnim = RedPanel.GetComponent<Animation> ();
					newsAnim.Play ("anim_newspane_red_shift_in");
				}
			}

			if (show == false) {
				UIManager.Instance.ShowPanel (GetPanelType(), false, false);

				if (flowTransform != null)
					Cameras.CameraControl.Instance.SetCameraLookAt (flowTransform.position, Assets.Script.Cameras.CameraControl.Instance.MinSize, false);
			}

			yield return new WaitForSeconds (0.1f);
		}

        /// <summary>
        /// The sea-level tutorials use this click only to advance tutorialFlowStep, which releases
        /// their waiting coroutine. All other types close or advance the news normally.
        /// </summary>
        public virtual void OnClickOk() {
            switch(tutorialType)
            {
            case TutorialType.ICEMELT_GREENLAND:
            case TutorialType.ICELMELT_SOUTHPOLE:
                SoundManager.PlaySFX("ui_close");
                tutorialFlowStep++;
                break;
            default:
                HidePanelNormally();
                break;
            }
        }

        protected void PlayOkSfx() {
		}

        /// <summary>
        /// The close sound depends on hint versus big news. Queued must-have news cycles to the
        /// next page. Otherwise, a page that has a flowTransform flies into the news list before
        /// hiding, and a page without one hides immediately.
        /// </summary>
        protected void HidePanelNormally() {
            if (isHintNews == false)
            {
                SoundManager.PlaySFX("hud_ingame_popdown");
            }
            else
            {
                SoundManager.PlaySFX("hud_ingame_dialogdown");
            }
            if (NewsManager.Instance.HasMustHave())
            {
                StopCoroutine(PlayNextAnimation());
                StartCoroutine(PlayNextAnimation());
            }
			else if (flowTransform != null) {
				StartCoroutine (PlayHidePage (true));
			} 
			else {
				UIManager.Instance.ShowPanel (GetPanelType(), false, false);
			}
        }

        /// <summary>
        /// Disables the buttons and plays the colour-specific close clip. It then moves the page
        /// toward the news list item's "COP" icon over 0.4 seconds while shrinking it. Afterwards
        /// it deactivates the page and restores its position and scale so the next show starts full
        /// size.
        /// </summary>
        protected IEnumerator PlayHidePage(bool hidePanel = false)
		{
			NewsButtonClose.interactable = false;
			NewsButtonNext.interactable = false;

			if (hidePanel) {
				// With hidePanel the background goes transparent during the fly-out and is
				// restored at the end before the panel hides. Callers passing true need a non-null
				// flowTransform for the final camera move.
				BG.color = new Color(0f, 0f, 0f, 0f);
			}

			if (BluePanel.activeSelf) {
				Animation newsAnim = BluePanel.GetComponent<Animation> ();
				newsAnim.Play ("anim_newspanel_close_blue");
			}
			else if (RedPanel.activeSelf)
			{
				Animation newsAnim = RedPanel.GetComponent<Animation> ();
				newsAnim.Play ("anim_newspanel_close");
			}

			yield return new WaitForSeconds (0.1f);

			Vector3 OriginalPosition = NewsPanel.transform.localPosition;
			Vector3 OriginalScale = NewsPanel.transform.localScale;

			NewsListItem item = NewsList.Instance.GetNewsListItem ();
			Vector3 targetPos = item.icons.transform.FindChild ("COP").position;
            iTween.MoveTo(NewsPanel.gameObject, iTween.Hash("position", targetPos, "time", 0.4f, "easetype", iTween.EaseType.linear));

			// Scale drops 2.5 per second, so a page at scale 1 reaches the floor in about 0.4
			// seconds, matching the iTween move time. The clamp to 0.001 lands exactly on the loop
			// bound, which ends the loop instead of going negative.
			while (NewsPanel.transform.localScale.x > 0.001f) {
				float scale = NewsPanel.transform.localScale.x;
				scale -= 2.5f * Time.deltaTime;

				if (scale < 0.001f)
					scale = 0.001f;

				NewsPanel.transform.localScale = new Vector3 (scale, scale, scale);

				yield return null;
			}

			yield return new WaitForSeconds (0.4f);
			NewsPanel.SetActive(false);
			NewsPanel.transform.localPosition = OriginalPosition;
			NewsPanel.transform.localScale = OriginalScale;

			if (hidePanel) {
				BG.color = originalBgColor;
				UIManager.Instance.ShowPanel (GetPanelType(), false, false);
				Cameras.CameraControl.Instance.SetCameraLookAt (flowTransform.position, Assets.Script.Cameras.CameraControl.Instance.MinSize, false);
			}
		}

        /// <summary>
        /// Next and Close are never shown together: asking for Next hides Close, and otherwise
        /// Close follows hasCloseButton while Next is hidden.
        /// </summary>
        protected void SetHintLayout(bool hasNextButton, bool hasCloseButton = true) {
			if (hasNextButton) {
				HintCloseButton.gameObject.SetActive(false);
				HintNextButton.gameObject.SetActive (true);
			} else {
				HintCloseButton.gameObject.SetActive(hasCloseButton);
				HintNextButton.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Music is left alone while a phase change is in progress and the phase has not changed.
		/// Otherwise the current sound connection plays and the phase is recorded, so a later close
		/// in the same phase during a change is skipped.
		/// </summary>
		private void ChangeBgm()
        {
            if (WorldManager.Instance.CurrentGamePhase == WorldManager.Instance.PrevGamePhase && WorldManager.Instance.ChangingPhase)
                return;

            SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection, false, 0);
            WorldManager.Instance.PrevGamePhase = WorldManager.Instance.CurrentGamePhase;
		}
    }
}
