/*
 * Drives the in-game heads-up display. Awake builds the extra child objects the panel needs, hides
 * the optional overlays and wires the buttons. OnShowPanel sets up the disaster creator once and
 * resets the clock view, and Update polls WorldManager and TimeManager every frame. Temperature is
 * redrawn every frame, while date, population and region info are redrawn only when
 * TimeManager.gameTime changes, tracked through _lastGameTime. Other code calls the public hooks
 * to drive the precast bar, cooldown, phase and coin effects and the fades, which run as
 * coroutines on this component.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// The in-game HUD: clock buttons, date, temperature and population bars, region info, the
    /// start-region hint, the disaster button and the hooks the news and tutorial flows animate.
    /// </summary>
    public class Panel_InGameHUD : UIPanelBase
    {
        public Transform themometerTrans;
        public GameObject CCS_panel;
        public GameObject CCS_arrow;
        public GameObject disaster_arrow;
        public GameObject AbilityHint;
        public GameObject RightContainer;
        public GameObject TopContainer;
        public GameObject disableButtonImage;
        public GameObject startRegionObj;
        public GameObject regionInfoObj;
        public GameObject phaseChangeObj;
        public GameObject precastBarObj;
        public GameObject LosingCCSbar;
        public GameObject CoinWinBar;
        public Text CoinWinText;
        public UIDisasterCreator uiDisaterCreator;
        public NewsList newsList;
        public Button playButton;
        public Button pauseButton;
        public Button accelerateButton;
        public Text dateText;
        public Text temperatureText;
        public Text populationText;
        public Text phaseText;
        public Text regionNameText;
        public Text regionInfoText;
        public Text startRegionText;
        public Text startRegionHintText;
        public Text destroyedCityText;
        public Image temperatureBar;
        public Image temperatureBufferBar;
        public Image precastTemperatureBar;
        public Image populationBar;
        public Image coolDownImage;

        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Set on the first OnShowPanel, so the disaster creator is given its hud and initialised
        /// only once however often the panel is shown.
        /// </summary>
        private bool _creatorReady;
        private bool _fading;
        /// <summary>
        /// Offset added to the world temperature while the precast bar is open; zero once it
        /// closes.
        /// </summary>
        private float _precastTemperature;
        /// <summary>
        /// Last gameTime drawn; OnShowPanel sets it to -1 so any non-negative gameTime makes the
        /// next Update redraw.
        /// </summary>
        private int _lastGameTime = -1;
        /// <summary>
        /// Highest population total seen so far; it only grows, and the population bar is the
        /// current total over it.
        /// </summary>
        private long _maxPopulation;

        public bool ShowStartRegionHint
        {
            // The text is reloaded from localization on every set, before the hint is shown or
            // hidden; there is no getter.
            set { startRegionHintText.text = LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_2); startRegionHintText.gameObject.SetActive(value); }
        }

        void Awake()
        {
            // The CanvasGroup added here is what Fade animates and what blocks raycasts.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            foreach (string n in new[] { "ShinningAnim2C", "ShinningAnim4C", "ShinningAnim6C", "Arrow" })
            {
                // Child always creates a new object, so these four names are added hidden under
                // the thermometer on each Awake.
                Child(themometerTrans, n).SetActive(false);
            }
            themometerTrans.gameObject.AddComponent<Canvas>();
            CCS_panel.AddComponent<Animator>();
            CCS_panel.AddComponent<Canvas>();
            Child(AbilityHint.transform, "arrow");
            // The ability and Leo buttons exist only as objects created here, each wired to open
            // its panel.
            Child(RightContainer.transform, "AbilityButton").AddComponent<Button>().onClick.AddListener(OnClickAbility);
            Child(RightContainer.transform, "LeoButton").AddComponent<Button>().onClick.AddListener(OnClickLeo);
            // These overlays start hidden and are switched on later by their own hooks, such as
            // OnDisasterPrecastOpen, ShowFor and ShowGameControls.
            foreach (GameObject go in new[] { CCS_arrow, disaster_arrow, AbilityHint, disableButtonImage, startRegionObj, regionInfoObj, phaseChangeObj, precastBarObj, LosingCCSbar, CoinWinBar })
            {
                go.SetActive(false);
            }
            startRegionHintText.gameObject.SetActive(false);
            // SetParent with false keeps the local position, so the texts keep their layout values
            // inside their new parents.
            startRegionText.transform.SetParent(startRegionObj.transform, false);
            foreach (Text t in new[] { regionNameText, regionInfoText }) t.transform.SetParent(regionInfoObj.transform, false);
            playButton.onClick.AddListener(OnClickPlay);
            pauseButton.onClick.AddListener(OnClickPause);
            accelerateButton.onClick.AddListener(OnClickAccelerate);
            dateText.gameObject.AddComponent<Button>().onClick.AddListener(OnClickDate);
        }

        private static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_HUD;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
            // uiDisaterCreator gets hud, Initialize and Reset in that order, once only.
            if (!_creatorReady)
            {
                _creatorReady = true;
                uiDisaterCreator.hud = this;
                uiDisaterCreator.Initialize();
                uiDisaterCreator.Reset();
            }
            // Unlike the setup above, the disaster button's visibility follows SequenceManager on
            // every show.
            uiDisaterCreator.gameObject.SetActive(SequenceManager.Instance.IsDisasterButtonShow);
            _lastGameTime = -1;
            // In phase 1 the phase text is left as it is; later phases write it at once.
            if (WorldManager.Instance.CurrentGamePhase > GamePhase.Phase1)
            {
                SetPhaseText();
            }
            ResetTimeButtonVisualState();
            DisplayRegionInform(WorldManager.Instance.GetCurrentSelectRegion());
        }

        public override void OnHidePanel()
        {
        }

        void Update()
        {
            // Skips the whole frame while either manager is null.
            if (WorldManager.Instance == null || TimeManager.Instance == null)
            {
                return;
            }
            RefreshTemperature();
            // The clock started without a button (start region chosen, game loaded): show it running.
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_ON && !pauseButton.interactable)
            {
                // A timeFactor above 1, say 2, selects the accelerate button; a factor of 1
                // selects play.
                SetTimeButtons(TimeManager.Instance.timeFactor > 1 ? accelerateButton : playButton);
            }
            if (_lastGameTime != TimeManager.Instance.gameTime)
            {
                _lastGameTime = TimeManager.Instance.gameTime;
                // The format gives a four-digit year and a two-digit month joined by a slash.
                dateText.text = TimeManager.Instance.GameTime.ToString("yyyy/MM");
                RefreshPopulation();
                DisplayRegionInform(WorldManager.Instance.GetCurrentSelectRegion());
            }
        }

        #region clock
        public void OnClickPlay()
        {
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimePlay();
            SetTimeButtons(playButton);
        }

        public void OnClickPause()
        {
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimePause();
            SetTimeButtons(pauseButton);
        }

        public void OnClickAccelerate()
        {
            SoundManager.PlaySFX("ui_general_click");
            TimeManager.Instance.TimeAccelerate();
            SetTimeButtons(accelerateButton);
        }

        /// <summary>The date, tapped: shown in full for a few seconds.</summary>
        public void OnClickDate()
        {
            UIManager.Instance.ShowPanel(UIPanelType.InGame_ShowTime);
        }

        /// <summary>Shows the clock as paused (the state TimeManager.Reset leaves).</summary>
        public void ResetTimeButtonVisualState()
        {
            SetTimeButtons(pauseButton);
        }

        private void SetTimeButtons(Button selected)
        {
            // The selected button is made non-interactable and the other two interactable, so
            // exactly one of the three shows as chosen.
            foreach (Button b in new[] { playButton, pauseButton, accelerateButton })
            {
                b.interactable = b != selected;
            }
        }

        public void OnClickAbility()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability);
        }

        public void OnClickLeo()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Leo);
        }

        public void OnClickInfo()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Info);
        }

        public void OnClickSettings()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Shown through UIGeneralManager, unlike the other panels here, which go through
            // UIManager.
            UIGeneralManager.Instance.ShowPanel(UIPanelType.InGame_Settings);
        }
        #endregion clock

        #region bars
        /// <summary>Fraction of the way from the initial to the maximum temperature.</summary>
        private float TemperatureRate(float temperature)
        {
            var global = WorldManager.Instance.GlobalTable;
            // With an initial temperature of 14, a maximum of 20 and a temperature of 17 the rate
            // is 3 / 6 = 0.5; values outside the range clamp to 0 or 1.
            return Mathf.Clamp01((temperature - global.InitialTempature) / (global.MaxTempature - global.InitialTempature));
        }

        private void RefreshTemperature()
        {
            float t = WorldManager.Instance.WorldTemperature;
            temperatureText.text = t.ToString("F1") + "°C";
            temperatureBar.fillAmount = TemperatureRate(t);
        }

        /// <summary>The temperature the world is heading for (limit set by current pollution).</summary>
        public void OnUpdateTemperatureBufferBar(float upLimitTemperature, bool playAnim)
        {
            temperatureBufferBar.fillAmount = TemperatureRate(upLimitTemperature);
        }

        private void RefreshPopulation()
        {
            long population = 0;
            // Sums CityHealthPoint over every city of every region.
            foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                foreach (SourceNode city in region.sourceNodeDictionary.Values)
                {
                    population += city.CityHealthPoint;
                }
            }
            _maxPopulation = Math.Max(_maxPopulation, population);
            populationText.text = population.ToString("N0");
            // If the total has only ever been zero the bar shows empty; a peak of 8000 with 6000
            // now gives 0.75.
            populationBar.fillAmount = _maxPopulation > 0 ? (float)population / _maxPopulation : 0f;
        }

        public void OnDisasterPrecastOpen(float temperature)
        {
            _precastTemperature = temperature;
            precastBarObj.SetActive(true);
        }

        public void OnUpdateDisasterPrecastTemperatureBar()
        {
            // Shows where the temperature would land with the precast offset added to the current
            // world temperature.
            precastTemperatureBar.fillAmount = TemperatureRate(WorldManager.Instance.WorldTemperature + _precastTemperature);
        }

        public void OnDisasterPrecastClose()
        {
            _precastTemperature = 0f;
            precastBarObj.SetActive(false);
        }

        public void OnUpdateCoolDownForDisaster(float rate01)
        {
            coolDownImage.fillAmount = rate01;
        }
        #endregion bars

        #region region info
        public void DisplayRegionInform(int regionId)
        {
            Region region = WorldManager.Instance.TryGetRegionByRegionId(regionId);
            // An unknown region id hides the whole region info block instead of showing stale
            // text.
            regionInfoObj.SetActive(region != null);
            if (region == null)
            {
                return;
            }
            regionNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + regionId);
            // P0 shows the awareness fraction as a whole percent, 0.42 giving about 42%.
            regionInfoText.text = string.Format("{0:P0}", region.GetAwarenessPercent);
        }

        public void SetStartRegionInfo(Vector3 pos, string capital, string specialty, string locCarbon, string locAwareness, string locCoin,
            float carbonPct, float awarenessPct, float profitPct, string specialtyAndLimit, string confirmText)
        {
            startRegionObj.transform.position = pos;
            // Three percentages use P0; the ten values fill ten lines in the given order.
            startRegionText.text = string.Format("{0}\n{1}\n{2} {3:P0}\n{4} {5:P0}\n{6} {7:P0}\n{8}\n{9}", capital, specialty,
                locCarbon, carbonPct, locAwareness, awarenessPct, locCoin, profitPct, specialtyAndLimit, confirmText);
        }

        public void AddCityDestroyDisplay(int cityId)
        {
            // The destroyed count is recounted over all regions on each call; cityId only picks
            // the name shown.
            int destroyedCityCount = WorldManager.Instance.GetRegionDictionary().Values.Sum(r => r.sourceNodeDictionary.Values.Count(s => s.GetIsDestroyed()));
            destroyedCityText.text = LocalizationManager.Instance.GetText("LOC_City_" + cityId) + " (" + destroyedCityCount + ")";
        }

        public void DeactiveDescriptionPanel()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
        }
        #endregion region info

        #region animations
        public void OnShowDisasterButton()
        {
            uiDisaterCreator.gameObject.SetActive(true);
        }

        public void PlayChangePhaseAnimation()
        {
            SetPhaseText();
            // The phase box stays up for two seconds.
            StartCoroutine(ShowFor(phaseChangeObj, 2f, null));
        }

        private void SetPhaseText()
        {
            // The phase enum's integer value fills the localized template's first placeholder.
            phaseText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Hint_StartPhase"), (int)WorldManager.Instance.CurrentGamePhase);
        }

        /// <summary>kind 1 = entering phase 3, 2 = phase 4; onOver runs when the coin has flown.</summary>
        public void PlayPhaseChangeCoinEffect(int kind, Action onOver)
        {
            // The coin bar stays up for 0.5 seconds for kind 1 and 1 second for kind 2 before
            // onOver runs.
            StartCoroutine(ShowFor(CoinWinBar, 0.5f * kind, onOver));
        }

        private IEnumerator ShowFor(GameObject go, float seconds, Action onOver)
        {
            go.SetActive(true);
            yield return new WaitForSeconds(seconds);
            go.SetActive(false);
            // onOver is called only after the object has been hidden again.
            if (onOver != null)
            {
                onOver();
            }
        }

        public bool IsFadeInOutAnimPlaying()
        {
            return _fading;
        }

        public void PlayFadeIn()
        {
            StartCoroutine(Fade(1f));
        }

        public void PlayFadeOut()
        {
            StartCoroutine(Fade(0f));
        }

        private IEnumerator Fade(float target)
        {
            _fading = true;
            float start = _canvasGroup.alpha;
            // Moves alpha from its current value to the target over half a second of scaled time,
            // so a fade starts smoothly from wherever the alpha is.
            for (float t = 0f; t < 0.5f; t += Time.deltaTime)
            {
                _canvasGroup.alpha = Mathf.Lerp(start, target, t / 0.5f);
                yield return null;
            }
            _canvasGroup.alpha = target;
            // A faded-out HUD stops catching clicks; any positive target blocks raycasts again.
            _canvasGroup.blocksRaycasts = target > 0f;
            _fading = false;
        }
        #endregion animations

        /// <summary>Shows or hides the game controls while the start region is being chosen.</summary>
        public void ShowGameControls(bool show)
        {
            RightContainer.SetActive(show);
            TopContainer.SetActive(show);
            foreach (Button b in new[] { playButton, pauseButton, accelerateButton }) b.gameObject.SetActive(show);
            // Showing the controls also clears the start-region hint and box; hiding them leaves
            // those as they are.
            if (show) { ShowStartRegionHint = false; startRegionObj.SetActive(false); }
        }
    }
}
