/*
 * Drives one city billboard on a UI canvas that tracks a source node on the globe. Initialize
 * caches the node, its projection point and the needed components, restores shelter visuals and
 * subscribes to click events. After that, callers run UpdateSourceIcon for each refresh, and
 * UpdateIcon re-projects the icon only when the camera moved, zoomed, shook or the icon was hidden
 * last time. When the icon is on screen, UpdateIcon rescales it and refreshes the COP vote bar,
 * the health-fill sprite, the riot button, the population popup and the precast flashing, in that
 * order. Click handlers toggle the COP and city popups, and other callers drive the shelter,
 * destroy-VFX and fade methods; OnDestroyIcon removes the event handlers again.
 */
using Assets.Script;
using Assets.Script.Manager;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using DataTrack;
using Assets.Script.Localization;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Skill;

namespace Assets.Script.UI
{
    /// <summary>
    /// Billboard component for a single SourceNode; most public fields are scene references and
    /// tuning values, and the private fields cache camera state and popup flags between updates.
    /// </summary>
    public class SourceIcon : MonoBehaviour
    {
        /// <summary>
        /// Connector lines for the city popup; ShowCityPopup turns on only the one whose index
        /// matches the popup's quadrant (plus 2 when it opens upward, plus 1 when it opens to the
        /// left).
        /// </summary>
        public GameObject cityLine0;
        public GameObject cityLine1;
        public GameObject cityLine2;
        public GameObject cityLine3;

        /// <summary>
        /// Local positions that ShowCopPopup gives copContainer, picked by the side of the canvas
        /// the icon sits on.
        /// </summary>
        public float downY = -50f;
        public float upY = 143f;
        public float leftX = -243f;
        public float rightX = 243f;

        /// <summary>
        /// Same idea as the COP offsets above, used only by ShowCityPopup.
        /// </summary>
        public float cityDownY = -50f;
        public float cityUpY = 143f;
        public float cityLeftX = -243f;
        public float cityRightX = 243f;

        public Image iconBack;
        public Image icon;
        public Image damageImage;

        public GameObject copObj;
        public Image copBar;

        public Image labImage;
        public ParticleSystem labVfx;
        /// <summary>
        /// Multipliers that UpdateIcon applies to labVfx: size times the icon's x scale, alpha
        /// times the icon container's alpha.
        /// </summary>
        private float startSize = 1f;
        private float startAlpha = 1f;

        public GameObject buttonContainer;
        public GameObject buttonContainer2;
        public GameObject iconContainer;
        public GameObject copContainer;
        public GameObject cityContainer;

        public Text cityNameText;

        public SpriteRenderer SourceSprite;
        public SpriteRenderer SourceImage;
        /// <summary>
        /// _RealizeBackImage indexes this list: 0 to 8 are three pollution levels for each of three
        /// size tiers (level + tier * 3), 9 is the destroyed sprite and 10 to 12 are the back
        /// sprites per tier, so it needs at least 13 entries.
        /// </summary>
        public List<Sprite> newSourceIconImg;

        public bool IsShow = false;
        [HideInInspector]
        public GameObject SourceObj;

        public float panelScale = 0.8f;
        /// <summary>
        /// Initialize pushes the projected point this far outward from the earth center, so the
        /// icon is projected from slightly above the node's surface point.
        /// </summary>
        public float ZOffset = 0.1f;
        public float AnimateStartDeLay = 0.5f;
        public float TextAnimationSpeed = 2f;

        public Animator populationAnim;
        public Text populationText;
        public List<GameObject> populationIcons;
        /// <summary>
        /// Game time at which PlayPopUpAnim was last called, or -1 when no popup is pending;
        /// UpdateIcon starts the animation 1 to 5 time units later.
        /// </summary>
        private int showPopupGameTime = -1;

        /// <summary>
        /// Result of the last _RealizeIconPosition call; while false, UpdateIcon re-projects on
        /// every call, even if the camera has not moved.
        /// </summary>
        public bool needToShow;
        /// <summary>
        /// Set to maxSeeAngle minus the view angle, so icons nearer the center of the visible side
        /// of the globe get larger values.
        /// </summary>
        public float displayIndex;

        /// <summary>
        /// Colors that UpdateIcon blends between for iconBack while precast damage is active;
        /// multiplying by 0.5 also halves the start alpha.
        /// </summary>
        public Color preCastShinningStart = Color.red * 0.5f;
        public Color preCastShinningEnd = Color.red;
        public float preCastShinningSpeed = 2f;

        /// <summary>
        /// Set in Initialize from SourceObj; nearly every other method reads it, so none of them
        /// works before Initialize.
        /// </summary>
        public SourceNode source { get; private set; }

        private GameObject destroyVfx;
        /// <summary>
        /// Camera direction and field of view from the last projection; UpdateIcon compares them
        /// with CameraControl to skip projecting again when nothing changed.
        /// </summary>
        private float lastCameraFov;
        private Vector3 sourceObjPoint = new Vector3();
        private Vector3 vectorEarthToSource = new Vector3();
        private Vector3 vectorEarthToCamera = new Vector3();
        private CanvasGroup canvasGroup;
        private int _lastUpdateGameTime = -1;
        /// <summary>
        /// The COP vote reaction held by this city; it is kept until it leaves WorldManager's
        /// active reaction list.
        /// </summary>
        private WorldReactionData wData = null;

        private bool _showStartButton;
        private bool _isShowDisasterButton;
        private RectTransform iconRect;
        private RectTransform iconBackRect;
        private RectTransform damageImageRect;
        private Sprite currentUsedImage;
        private bool _IsCopShow;
        private bool _IsCityShow;
        private Animator copCompleteAnim;
        /// <summary>
        /// Lazily filled caches for the rectTransform property.
        /// </summary>
        private RectTransform _iconRectTransform;
        private RectTransform _buttonRectTransform;
        private RectTransform _button2RectTransform;

        [HideInInspector]
        public Bounds bounds;

        public GameObject DestroyVFX { get { return destroyVfx; } }
        public CanvasGroup IconcontainerCanvasGroup { get; private set; }
        /// <summary>
        /// True only when this object is active and at least one of the icon or button containers
        /// is active.
        /// </summary>
        public bool isVisible { get { return this.gameObject.activeSelf && (buttonContainer.activeSelf || iconContainer.activeSelf || buttonContainer2.activeSelf); } }
        public bool IsShowDisasterButton { get { return _isShowDisasterButton; } }
        /// <summary>
        /// Set by _DestroyFadeOut and cleared at the end of _DestroyFadeIn; while set,
        /// OnShowHideSourceIconCanvas leaves the alpha alone.
        /// </summary>
        public bool IsForceChangeAlpha { get; private set; }

        /// <summary>
        /// Returns the RectTransform of the first active container, checked in the order icon,
        /// start button, disaster button, or null when none is active.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                RectTransform returnVal = null;

                if (_button2RectTransform == null)
                {
                    _button2RectTransform = buttonContainer2.GetComponent<RectTransform>();
                }

                if (_buttonRectTransform == null)
                {
                    _buttonRectTransform = buttonContainer.GetComponent<RectTransform>();
                }

                if (_iconRectTransform == null)
                {
                    _iconRectTransform = iconContainer.GetComponent<RectTransform>();
                }


                if (iconContainer.activeSelf)
                {
                    returnVal = _iconRectTransform;
                }
                else if (buttonContainer.activeSelf)
                {
                    returnVal = _buttonRectTransform;
                }
                else if (buttonContainer2.activeSelf)
                {
                    returnVal = _button2RectTransform;
                }

                return returnVal;
            }
        }

        /// <summary>
        /// Public refresh entry; all the work happens in UpdateIcon.
        /// </summary>
        public void UpdateSourceIcon()
        {
            UpdateIcon();
        }

        /// <summary>
        /// Must run after SourceObj is assigned and before any update, because it sets source, the
        /// canvas groups and the rect caches that UpdateIcon uses; it also resets every popup and
        /// button flag and hides their objects.
        /// </summary>
        public void Initialize()
        {
            // Worked example: a node at (0, 10, 0) with the earth center at the origin and ZOffset
            // 0.1 gives a projection point of (0, 10.1, 0).
            sourceObjPoint = SourceObj.transform.position - ((CameraControl.Instance.EarthCenterPosition - SourceObj.transform.position).normalized) * ZOffset;
            // Fixed here and compared against the camera direction in _RealizeIconPosition to
            // decide whether the node faces the camera.
            vectorEarthToSource = SourceObj.transform.position - CameraControl.Instance.EarthCenterPosition;
            IsForceChangeAlpha = false;
            _showStartButton = false;

            _isShowDisasterButton = false;
            _IsCopShow = false;
            _IsCityShow = false;

            labImage.gameObject.SetActive(false);
            SourceSprite.gameObject.SetActive(false);
            buttonContainer.SetActive(false);
            buttonContainer2.SetActive(false);
            copContainer.SetActive(false);
            cityContainer.SetActive(false);

            copObj.SetActive(false);
            damageImage.gameObject.SetActive(false);

            source = SourceObj.GetComponent<SourceNode>();
            cityNameText.text = LocalizationManager.Instance.GetText("LOC_City_" + source.m_sourceId);
            // The node's own mesh is hidden; this billboard is what shows the city.
            if (SourceObj.GetComponent<MeshRenderer>().enabled)
            {
                SourceObj.GetComponent<MeshRenderer>().enabled = false;
            }

            _lastUpdateGameTime = -1;

            // Shelter parts are looked up by child path, so the shelter prefab must contain
            // shelterVfx, shelterImg and shelterImg/Foreground before StartBuildShelter or
            // CompletBuildShelter can run.
            if (this._shelterObj != null)
            {
                this._shelterVfx = this._shelterObj.transform.FindChild("shelterVfx").gameObject;
                this._shelterIconObj = this._shelterObj.transform.FindChild("shelterImg").gameObject;
                this._shelterCountDownImage = this._shelterObj.transform.FindChild("shelterImg/Foreground").GetComponent<Image>();
            }

            canvasGroup = this.GetComponent<CanvasGroup>();
            IconcontainerCanvasGroup = iconContainer.GetComponent<CanvasGroup>();

            // Restores the shelter state when the billboard is built again: a running countdown
            // shows progress, and a finished shelter on a standing city shows the completed
            // visuals.
            if (source.ShelterCountDown > 0)
            {
                this.StartBuildShelter();
            }
            else if (source.IsShelterBuilt && !source.GetIsDestroyed())
            {
                this.CompletBuildShelter();
            }

            copCompleteAnim = copObj.GetComponent<Animator>();

            iconRect = icon.GetComponent<RectTransform>();
            iconBackRect = iconBack.GetComponent<RectTransform>();
            damageImageRect = damageImage.GetComponent<RectTransform>();

            // These handlers stay registered until OnDestroyIcon removes them. Any earlier pair is
            // removed first, since each show of the billboard runs Initialize again.
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
        }

        /// <summary>
        /// Clicks on this billboard's own children or on an object tagged TimeBoard keep the popups
        /// open; any other screen click, or a click that hit nothing, closes both popups.
        /// </summary>
        protected void OnClickScreen(object sender, ScreenClickEventArgs args)
        {
            if (args.onClickGameObj != null)
            {
                if (args.onClickGameObj.transform.IsChildOf(this.transform) || args.onClickGameObj.tag == "TimeBoard")
                {
                    return;
                }
            }

            HideCopPopup();
            HideCityPopup();
        }

        /// <summary>
        /// Any click on the globe closes both popups.
        /// </summary>
        protected void OnClickEarth(object obj, EarthClickEventArgs args)
        {
            HideCopPopup();
            HideCityPopup();
        }

        /// <summary>
        /// Stores the current game time; a second call within the same game time returns at once.
        /// </summary>
        private void _UpdatePerPeriod()
        {
            if (_lastUpdateGameTime == TimeManager.Instance.gameTime)
            {
                return;
            }

            _lastUpdateGameTime = TimeManager.Instance.gameTime;
        }

        /// <summary>
        /// The cast avoids integer division; for example, countdownTurn 3 of maxCountdown 10 fills
        /// the bar to 0.7.
        /// </summary>
        private void _UpdateCopPanelInform()
        {
            copBar.fillAmount = 1.0f - (float)wData.countdownTurn / wData.maxCountdown;
        }

        /// <summary>
        /// Ignored while the billboard canvas is fully transparent, or while a sequence runs and
        /// world-reaction clicks are locked; otherwise it toggles the COP popup.
        /// </summary>
        public void OnClickCOP()//打开票选面板
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }

            if (WorldManager.Instance.IsSequenceStart && !WorldManager.Instance.CanClickWorldReaction)
            {
                return;
            }

            if (_IsCopShow)
            {
                HideCopPopup();
            }
            else
            {
                ShowCopPopup();
            }
        }

        /// <summary>
        /// Closes the HUD description panel, then places the popup on the side opposite the icon's
        /// position. Example: an icon at local (100, 50) has y above 20 and x above 0, so the popup
        /// goes to (leftX, downY).
        /// </summary>
        private void ShowCopPopup()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
            Panel_InGameHUD inGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (inGameHUD != null)
            {
                inGameHUD.DeactiveDescriptionPanel();
            }

            Vector3 change = copContainer.transform.localPosition;

            // 先决定container往哪个方向移动
            if (this.transform.localPosition.y > 20.0f)
            {
                change.y = downY;
            }
            else
            {
                change.y = upY;
            }
            if (this.transform.localPosition.x > 0.0f)
            {
                change.x = leftX;
            }
            else
            {
                change.x = rightX;
            }
            // 设置container位置
            copContainer.transform.localPosition = change;

            _IsCopShow = true;
            // The flag is set even if the container is already active, so the next OnClickCOP
            // hides it.
            if (!copContainer.activeSelf)
            {
                copContainer.SetActive(true);
            }
        }

        public void HideCopPopup()
        {
            _IsCopShow = false;
            if (copContainer.activeSelf)
            {
                copContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Works like ShowCopPopup but also picks a connector line. Example: an icon at (-100, 0)
        /// opens upward (direction 2) and to the right (no increment), so cityLine2 is shown; an
        /// icon at (100, 50) gives direction 1.
        /// </summary>
        private void ShowCityPopup()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
            Panel_InGameHUD inGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (inGameHUD != null)
            {
                inGameHUD.DeactiveDescriptionPanel();
            }

            Vector3 change = cityContainer.transform.localPosition;


            int direction = 0;
            // 先决定container往哪个方向移动
            if (this.transform.localPosition.y > 20.0f)
            {
                change.y = cityDownY;
            }
            else
            {
                change.y = cityUpY;
                direction += 2;
            }

            if (this.transform.localPosition.x > 0.0f)
            {
                change.x = cityLeftX;
                direction++;
            }
            else
            {
                change.x = cityRightX;
            }

            // All four lines are cleared first so that exactly one stays on after the switch.
            cityLine0.SetActive(false);
            cityLine1.SetActive(false);
            cityLine2.SetActive(false);
            cityLine3.SetActive(false);

            switch (direction)
            {
                case 0: cityLine0.SetActive(true); break;
                case 1: cityLine1.SetActive(true); break;
                case 2: cityLine2.SetActive(true); break;
                case 3: cityLine3.SetActive(true); break;
            }


            // 设置container位置
            cityContainer.transform.localPosition = change;

            _IsCityShow = true;
            if (!cityContainer.activeSelf)
            {
                cityContainer.SetActive(true);
            }
        }

        public void HideCityPopup()
        {
            _IsCityShow = false;
            if (cityContainer.activeSelf)
            {
                cityContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Returns false before Initialize has cached the canvas group.
        /// </summary>
        public bool IsIconCanvasVisible()
        {
            if (canvasGroup != null)
            {
                return canvasGroup.alpha > 0.0f;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// for destroying vfx showing
        /// </summary>
        /// <param name="isFadeOut"></param>
        public void OnFadeForDestroyVFX(bool isFadeOut)
        {
            Animator anim = GetComponent<Animator>();

            if (isFadeOut)
            {
                StartCoroutine(_DestroyFadeOut());
            }
            else
            {
                StartCoroutine(_DestroyFadeIn());
            }
        }

        float _destroyFadeTime = 2.0f;
        private float _initAlpha;
        /// <summary>
        /// Scales the starting alpha down linearly over _destroyFadeTime in TimeManager time.
        /// Example: a start alpha of 1 reads 0.75 after 0.5 of 2.0; the clamp keeps the last step
        /// from going negative, and the final assignment makes the end exactly 0.
        /// </summary>
        IEnumerator _DestroyFadeOut()
        {
            IsForceChangeAlpha = true;
            _initAlpha = canvasGroup.alpha;

            float timeCnt = 0f;
            while (timeCnt < _destroyFadeTime)
            {
                timeCnt += TimeManager.Instance.deltaTime;
                float interval = (1 - (timeCnt / _destroyFadeTime)) < 0 ? 0 : (1 - (timeCnt / _destroyFadeTime));
                canvasGroup.alpha = _initAlpha * interval;
                yield return null;
            }

            canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Hides the damage overlay, then raises the alpha from 0 to the captured value over the
        /// same duration, and only then releases IsForceChangeAlpha.
        /// </summary>
        IEnumerator _DestroyFadeIn()
        {
            damageImage.gameObject.SetActive(false);

            float timeCnt = 0f;
            while (timeCnt < _destroyFadeTime)
            {
                timeCnt += TimeManager.Instance.deltaTime;
                float interval = (timeCnt / _destroyFadeTime) < 0 ? 0 : (timeCnt / _destroyFadeTime);
                canvasGroup.alpha = _initAlpha * interval;
                yield return null;
            }

            canvasGroup.alpha = _initAlpha;
            IsForceChangeAlpha = false;
        }

        /// <summary>
        /// for boss battle and engine saving
        /// </summary>
        /// <param name="isShow"></param>
        public void OnShowHideSourceIconCanvas(bool isShow)
        {
            if (IsForceChangeAlpha)
            {
                return;
            }

            if (canvasGroup != null)
            {
                canvasGroup.alpha = isShow ? 1.0f : 0f;
            }

            if (!isShow && source.CO2EffectBehaviour.CO2VFX != null)
            {
                source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(0f);
            }
        }

        /// <summary>
        /// for boss battle
        /// </summary>
        /// <param name="isTurnOn"></param>
        public void OnSwitchSourceIconCanvasBlock(bool isTurnOn)
        {
            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = isTurnOn;
                canvasGroup.interactable = isTurnOn;
            }
        }

        /// <summary>
        /// 产生城市净空的VFX
        /// </summary>
        public void OnCreateCityDestroyVFX()
        {
            SoundManager.PlaySFXOnCap("item_city_destroy");

            if (destroyVfx == null)
            {
                destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);
                destroyVfx.transform.SetParent(source.transform);
                destroyVfx.transform.localPosition = Vector3.zero;
                destroyVfx.transform.localScale = Vector3.one;
                destroyVfx.transform.LookAt(GameConstConfig.earthcenter);

                // The VFX faces the earth center, then spins about its own forward axis until its
                // up vector lies along the tangent Cross(world up, outward normal); det supplies
                // the sign because Vector3.Angle is unsigned.
                Vector3 UP = source.transform.position - GameConstConfig.earthcenter;
                Vector3 leftHand = Vector3.up;
                Vector3 theAxe = Vector3.Cross(leftHand, UP);

                Vector3 currentUp = destroyVfx.transform.up;
                float dotTheta = Vector3.Angle(theAxe, currentUp);
                float det = Vector3.Dot(Vector3.Cross(currentUp, theAxe), UP) < 0 ? 1 : -1;

                destroyVfx.transform.Rotate(Vector3.forward, dotTheta * det, Space.Self);

                destroyVfx.SetActive(true);

                VFXCityDestroy vfxCityDestroy = destroyVfx.GetComponent<VFXCityDestroy>();
                if (vfxCityDestroy != null)
                {
                    vfxCityDestroy.Initialize(this);
                }

                // Gives the pooled VFX the world's current playback speed.
                WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
            }
        }

        /// <summary>
        /// 刷新人口动画
        /// </summary>
        /// <param name="increaseNumber"></param>
        public void PlayPopUpAnim(int increaseNumber)
        {
            if (increaseNumber <= 0) return;
            showPopupGameTime = TimeManager.Instance.gameTime;
            populationText.text = "+";
            populationText.gameObject.SetActive(true);
            int iconCount = Mathf.CeilToInt((float)increaseNumber / WorldManager.Instance.GlobalTable.PopulationIconValue);
            for (int i = 0; i < populationIcons.Count; i++)
            {
                if (i < iconCount)
                {
                    populationIcons[i].SetActive(true);
                }
                else
                {
                    populationIcons[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Clears the pending time so the animation starts only once per PlayPopUpAnim call; a
        /// destroyed city skips it.
        /// </summary>
        private void OnPlayPopUpAnim()
        {
            showPopupGameTime = -1;
            if (!source.GetIsDestroyed())
            {
                populationAnim.gameObject.SetActive(true);
                populationAnim.SetBool("Play", true);
            }
        }

        /// <summary>
        /// Swaps the icon for the start button. While the flag is set, UpdateIcon skips
        /// _RealizeBackImage and _RealizeIconSize uses a gentler zoom factor.
        /// </summary>
        public void ShowStartButton()
        {
            _showStartButton = true;
            buttonContainer.SetActive(true);
            iconContainer.SetActive(false);
        }

        public void HideStartButton()
        {
            _showStartButton = false;
            buttonContainer.SetActive(false);
        }

        public void OnClickStartButton()
        {
        }

        /// <summary>
        /// In auto-trigger mode it starts a riot directly and shows nothing. Otherwise it shows the
        /// button with the cost from the first DisasterTableStatic row whose DisasterId is 4 and
        /// whose stage equals the current game phase, and disables the button when dark force
        /// points fall below that cost.
        /// </summary>
        public void ShowDisasterButton()
        {
            if (DisasterManager.Instance.IsAutoTriggerWar())
            {
                source.GenerateRiot();
            }
            else
            {
                _isShowDisasterButton = true;
                buttonContainer2.SetActive(true);
                List<DisasterTableStatic> instList = StaticDataManager.Instance.Filter<DisasterTableStatic>((table) => table.DisasterId == 4 && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase);
                DisasterTableStatic instTable = instList[0];

                string costColor = string.Empty;
                if (DarkForceManager.Instance.DarkForcePoints < instTable.InteractCost)
                {
                    // Rich-text color for the cost: red when the points fall short, white
                    // otherwise.
                    costColor = "#ff0000ff";
                    buttonContainer2.GetComponentInChildren<Button>().interactable = false;
                }
                else
                {
                    costColor = "#ffffffff";
                    buttonContainer2.GetComponentInChildren<Button>().interactable = true;
                }

                buttonContainer2.transform.Find("costText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + " <color=\"" + costColor + "\">" + instTable.InteractCost + "</color>";
            }
        }

        public void HideDisasterButton()
        {
            _isShowDisasterButton = false;
            buttonContainer2.SetActive(false);
        }

        /// <summary>
        /// Same cost and interactability refresh as ShowDisasterButton without showing the button;
        /// UpdateIcon calls it while the button is visible.
        /// </summary>
        public void OnUpdateDisasterButtonInf()
        {
            List<DisasterTableStatic> instList = StaticDataManager.Instance.Filter<DisasterTableStatic>((table) => table.DisasterId == 4 && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase);
            DisasterTableStatic instTable = instList[0];

            string costColor = string.Empty;
            if (DarkForceManager.Instance.DarkForcePoints < instTable.InteractCost)
            {
                costColor = "#ff0000ff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = false;
            }
            else
            {
                costColor = "#ffffffff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = true;
            }

            buttonContainer2.transform.Find("costText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + " <color=\"" + costColor + "\">" + instTable.InteractCost + "</color>";
        }

        /// <summary>
        /// One click acts on the whole region: every node in this city's region whose billboard
        /// currently shows the button tries GenerateRiot, and that billboard hides its button when
        /// the riot starts. This requires each node of the region to have an entry in the billboard
        /// panel's icon dictionary.
        /// </summary>
        public void OnClickDisasterButton()
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }

            if (WorldManager.Instance.IsSequenceStart)
            {
                return;
            }

            int belongRegion = source.GetBelongRegionId();
            Region regionTemp = WorldManager.Instance.TryGetRegionByRegionId(belongRegion);
            Panel_SourceBillboard SB = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            if (regionTemp != null && SB != null)
            {
                foreach (SourceNode temp in regionTemp.sourceNodeDictionary.Values)
                {
                    SourceIcon tempIcon =  SB.GetSourceIconDic[temp.m_sourceId];
                    if (tempIcon.IsShowDisasterButton)
                    {
                        if(temp.GenerateRiot())
                        {
                            tempIcon.HideDisasterButton();
                        }
                    }
                }
            }

            List<DisasterTableStatic> instList = StaticDataManager.Instance.Filter<DisasterTableStatic>((table) => table.DisasterId == 4 && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase);
            DisasterTableStatic instTable = instList[0];

            // With the enhance setting on, nothing is deducted; otherwise the cost is taken only
            // when the points cover it.
            if (DarkForceManager.Instance.DarkForcePoints >= instTable.InteractCost || Singleton<GameSettings>.Instance.IsEnhanceHumanConflict)
            {
                if (!Singleton<GameSettings>.Instance.IsEnhanceHumanConflict)
                {
                    DarkForceManager.Instance.DecreaseDFP(instTable.InteractCost);
                }
            }

            // The counter and the data-track log, holding this city's id and the passed turns, are
            // updated whether or not a riot started.
            DisasterManager.Instance.ManualTriggerRiotCount++;

            Dictionary<EDataTrackType, object> evtLog = new Dictionary<EDataTrackType, object>();
            evtLog.Add(EDataTrackType.triggerRiot, source.m_sourceId);
            evtLog.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.action, evtLog);
        }

        /// <summary>
        /// Toggles the city popup under the same guards as the disaster button.
        /// </summary>
        public void OnClickSourceIcon()
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }

            if (WorldManager.Instance.IsSequenceStart)
            {
                return;
            }

            if (_IsCityShow)
            {
                HideCityPopup();
            }
            else
            {
                ShowCityPopup();
            }
        }

        public GameObject shelterVfx { get { return _shelterVfx; } }
        public GameObject shelterObj { get { return _shelterObj; } }

        /// <summary>
        /// Caches iconBack's material, color and sprite and removes the material while flashing.
        /// The stored value makes _RealizeBackImage show health minus this damage. Each call should
        /// be followed by ExitPrecastDamage, which restores what is cached here.
        /// </summary>
        public void PrecastDamage(int precastDamageValue)
        {
            bIsPrecastDamage = true;
            iconBack_mat_cache = iconBack.material;
            iconBack.material = null;

            iconBack_color_cache = iconBack.color;
            nPrecastDamageValue = precastDamageValue;

            iconBack_Img_cache = iconBack.sprite;
        }



        /// <summary>
        /// Icon alpha is reset to 1 because the flashing in UpdateIcon copied iconBack's alpha onto
        /// it.
        /// </summary>
        public void ExitPrecastDamage()
        {
            bIsPrecastDamage = false;
            iconBack.material = iconBack_mat_cache;
            iconBack.color = iconBack_color_cache;
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1f);
            iconBack.sprite = iconBack_Img_cache;
        }

        private bool bIsPrecastDamage = false;
        private Sprite iconBack_Img_cache = null;
        private Material iconBack_mat_cache = null;
        private Color iconBack_color_cache = Color.clear;
        private int nPrecastDamageValue;

        #region Shelter
        /// <summary>
        /// Optional shelter root; Initialize resolves its children only when it is assigned.
        /// </summary>
        [SerializeField]
        private GameObject _shelterObj;
        [SerializeField]
        private Animation _shelterOpen;


        private GameObject _shelterVfx;


        private GameObject _shelterIconObj;
        private Image _shelterCountDownImage;
        private float shelterStartSize = 1f;
        private float shelterStartAlpha = 1f;
        /// <summary>
        /// 更新地震避难所的数据表现
        /// </summary>
        /// <param name="countDown"></param>
        public void UpdateShelterVFX(int countDown)
        {
            if (this._shelterObj != null)
            {
                if (countDown > 0)
                {
                    this._shelterCountDownImage.fillAmount = 1 - (float)source.ShelterCountDown / (float)WorldManager.Instance.GlobalTable.ShelterBuildTime;
                }
                else
                {
                    this.CompletBuildShelter();
                }
            }
        }
        /// <summary>
        /// 表现开始建造
        /// </summary>
        public void StartBuildShelter()
        {
            this._shelterObj.SetActive(true);
            this._shelterIconObj.SetActive(true);
            this._shelterVfx.SetActive(false);
            this._shelterCountDownImage.fillAmount = 1 - (float)source.ShelterCountDown / (float)WorldManager.Instance.GlobalTable.ShelterBuildTime;
        }
        /// <summary>
        /// 表现建造完成
        /// </summary>
        public void CompletBuildShelter()
        {
            source.IsShelterBuilt = true;
            this._shelterObj.SetActive(true);
            this._shelterVfx.SetActive(true);
            _shelterOpen.enabled = true;//为了让动画组件正常工作，动画组件必须是开启的，但是没动画的时候，将节点隐藏
            _shelterOpen.PlayQueued("anim_shelter_open");
            _shelterOpen.PlayQueued("anim_shelter_idel");

            WorldManager.Instance.AddtoCityEvents(CityEventType.SHELTER, source.m_sourceId);
        }

        /// <summary>
        /// 表现终止建造
        /// </summary>
        public void StopBuildShelter()
        {
            _shelterOpen.enabled = false;
            this._shelterObj.SetActive(false);

            WorldManager.Instance.RemoveFromCityEvents(CityEventType.SHELTER, source.m_sourceId);
        }
        #endregion

        /// <summary>
        /// Position comes first because every later step depends on needToShow. Re-projection
        /// happens when the camera direction or field of view changed, during camera shake, or when
        /// the icon was hidden last time.
        /// </summary>
        private void UpdateIcon()
        {
            if (vectorEarthToCamera != CameraControl.Instance.vectorEarthToCamera ||
                lastCameraFov != CameraControl.Instance.targetCamera.fieldOfView ||
                !needToShow || CameraControl.Instance.IsInCameraShake)
            {
                vectorEarthToCamera = CameraControl.Instance.vectorEarthToCamera;
                lastCameraFov = CameraControl.Instance.targetCamera.fieldOfView;
                needToShow = _RealizeIconPosition();
            }

            // The lab VFX follows the billboard's scale and the icon container's alpha, and is
            // switched off while the icon is off screen.
            if (labImage.gameObject.activeSelf)
            {
                if (needToShow)
                {
                    if (!labVfx.gameObject.activeSelf)
                    {
                        labVfx.gameObject.SetActive(true);
                    }

                    labVfx.startSize = this.transform.localScale.x * startSize;
                    Color startColor = labVfx.startColor;
                    startColor.a = IconcontainerCanvasGroup.alpha * startAlpha;
                    labVfx.startColor = startColor;
                }
                else
                {
                    labVfx.gameObject.SetActive(false);
                }
            }

            // When hidden, a running population animation is stopped and its group alpha is reset
            // to 1, so the next show starts visible.
            if (!needToShow)
            {
                if (populationAnim.gameObject.activeSelf)
                {
                    populationAnim.SetBool("Play", false);
                    populationAnim.gameObject.SetActive(false);
                    populationAnim.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
                }

                return; //如果不需要显示，则后续步骤中无需更新
            }

            _RealizeIconSize();

            _UpdateCopInform();

            if (!_showStartButton)
            {
                _RealizeBackImage();
            }

            // A city qualifies for a riot when its health passes the war check, it has no riot
            // yet, and the current game phase allows riots.
            bool canTriggerRiot = DisasterManager.Instance.CheckVulnerableHPForWar(source.m_sourceId) && !source.RiotGenerated;
            canTriggerRiot &= DisasterSequenceManager.Instance.IsGamePhaseQualified(EDisasterType.RIOT);

            // With human conflict enabled, an eligible standing city that is not yet influenced
            // gets the button once; with the enhance setting the click is made at once. A shown
            // button is then hidden, turned into a direct riot in auto mode, or has its cost
            // refreshed; once the city stops qualifying, the button is hidden.
            if (Singleton<GameSettings>.Instance.IsEnableHumanConflict)
            {
                if (canTriggerRiot)
                {
                    if (!source.GetIsDestroyed() && !source.HumanConflictInfluenced && !_isShowDisasterButton)
                    {
                        ShowDisasterButton();

                        if (Singleton<GameSettings>.Instance.IsEnhanceHumanConflict)
                        {
                            OnClickDisasterButton();
                        }
                    }

                    if (_isShowDisasterButton)
                    {
                        if (source.GetIsDestroyed() || source.HumanConflictInfluenced)
                        {
                            HideDisasterButton();
                        }
                        else
                        {
                            if (DisasterManager.Instance.IsAutoTriggerWar())
                            {
                                source.GenerateRiot();
                                HideDisasterButton();
                            }
                            else
                            {
                                OnUpdateDisasterButtonInf();
                            }
                        }
                    }
                }
                else if(_isShowDisasterButton)
                {
                    HideDisasterButton();
                }
            }
            else if (canTriggerRiot && _isShowDisasterButton)
            {
                HideDisasterButton();
            }

            // Example: PlayPopUpAnim at game time 10 starts the animation at the first update with
            // a game time from 11 to 15.
            if (showPopupGameTime != -1 && TimeManager.Instance.gameTime - showPopupGameTime >= 1 && TimeManager.Instance.gameTime - showPopupGameTime <= 5)
            {
                OnPlayPopUpAnim();
            }

            // An animation that has faded its group to 0 is reset for reuse; one that fell back to
            // EmptyState is told to play again.
            if (populationAnim.gameObject.activeSelf)
            {
                if (populationAnim.gameObject.GetComponent<CanvasGroup>().alpha == 0.0f)
                {
                    populationAnim.SetBool("Play", false);
                    populationAnim.gameObject.SetActive(false);
                    populationAnim.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else if (populationAnim.GetCurrentAnimatorStateInfo(0).IsName("EmptyState"))
                {
                    populationAnim.SetBool("Play", true);
                }
            }

            #region Worldreaction预估损毁 闪烁
            // t = |sin(time * speed)| runs from 0 to 1, so iconBack moves between the start and
            // end colors. With the defaults and t = 0.5, the color is (0.75, 0, 0, 0.75), and the
            // icon takes the same alpha.
            if (bIsPrecastDamage)
            {
                float t = Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * preCastShinningSpeed));
                var c = (preCastShinningEnd - preCastShinningStart) * t;
                iconBack.color = preCastShinningStart + c;
                icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, iconBack.color.a);
            }
            #endregion
        }

        /// <summary>
        /// When the held reaction leaves the active list, the result trigger plays, copObj is
        /// hidden 2.5 seconds later and the reference is dropped. Otherwise the bar is refreshed,
        /// or the active list is searched for a COP_VOTE or COP_SCENARIO3 reaction held by this
        /// city, and the last match wins. With no reaction, the popup closes.
        /// </summary>
        private void _UpdateCopInform()
        {
            bool show = false;

            if (wData != null && !WorldManager.Instance.activeReactionList.Contains(wData))
            {
                if (copCompleteAnim != null)
                {
                    if (wData.result == WorldReactionData.ResultType.SUCCESS)
                    {
                        copCompleteAnim.SetTrigger("success");
                    }
                    else
                    {
                        copCompleteAnim.SetTrigger("fail");
                    }
                }

                StartCoroutine(HideCopIconContainer());
                wData = null;
            }

            if (wData != null)
            {
                show = true;
                _UpdateCopPanelInform();
            }
            else if (wData == null && WorldManager.Instance.activeReactionList.Count > 0)
            {
                for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                {
                    WorldReactionData data = WorldManager.Instance.activeReactionList[i];
                    if (data.type == WorldReactionType.COP_VOTE || data.type == WorldReactionType.COP_SCENARIO3)
                    {
                        if (data.holdCityId == source.m_sourceId)
                        {
                            wData = data;
                            show = true;
                            _UpdateCopPanelInform();
                        }
                    }
                }
            }

            // copObj is only switched on here; HideCopIconContainer switches it off.
            if (show && copObj.activeSelf != show)
            {
                copObj.SetActive(show);
            }

            if (show == false)
            {
                HideCopPopup();
            }
        }

        /// <summary>
        /// The delay leaves time for the success or fail animation before the object disappears.
        /// </summary>
        IEnumerator HideCopIconContainer()
        {
            yield return new WaitForSeconds(2.5f);
            copObj.SetActive(false);
        }

        /// <summary>
        /// The size tier comes from the city's initial health against CityState1 and CityState2,
        /// and each tier maps health onto its own fill range of the sprite.
        /// </summary>
        private void _RealizeBackImage()
        {
            int colorMark = 0;
            float minFIllAmount = 0.0f;
            float maxFillAmount = 1.0f;
            float maxHP = source.CityInitHealthPoint;
            if (maxHP <= WorldManager.Instance.CityState1)
            {
                colorMark = 0;
                minFIllAmount = 0.44f;
                maxFillAmount = 0.97f;
            }
            else if (maxHP <= WorldManager.Instance.CityState2)
            {
                colorMark = 1;
                minFIllAmount = 0.38f;
                maxFillAmount = 0.98f;
            }
            else
            {
                colorMark = 2;
                minFIllAmount = 0.35f;
                maxFillAmount = 0.98f;
            }



            // The lab marker appears only for cities in PM_GetLeoLabList and never on a destroyed
            // city.
            if (!source.GetIsDestroyed())
            {
                if (WorldManager.Instance.PM_GetLeoLabList().Contains(source.m_sourceId))
                {
                    if (!labImage.gameObject.activeSelf)
                    {
                        labImage.gameObject.SetActive(true);
                    }
                }
                else
                {
                    labImage.gameObject.SetActive(false);
                }

                if (!iconContainer.activeSelf)
                {
                    iconContainer.SetActive(true);
                }

                float pollutionPercent = source.GetCityPollutionPercent();

                // Example: tier 1 with pollution between the yellow and red thresholds uses sprite
                // 1 + 3 = 4 and back sprite 11.
                if (pollutionPercent < WorldManager.Instance.threshold_YellowCityIcon)
                {
                    currentUsedImage = newSourceIconImg[0 + colorMark * 3];
                }
                else if (pollutionPercent < WorldManager.Instance.threshold_RedCityIcon)
                {
                    currentUsedImage = newSourceIconImg[1 + colorMark * 3];
                }
                else
                {
                    currentUsedImage = newSourceIconImg[2 + colorMark * 3];
                }

                // Sprites and sizes are reassigned only when the sprite changes, and the rects
                // take the sprite's pixel size.
                if (icon.sprite != currentUsedImage)
                {
                    icon.sprite = currentUsedImage;
                    iconBack.sprite = newSourceIconImg[10 + colorMark]; ;
                    iconRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                    iconBackRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }

                float hpPercent = 0.0f;
                if (!bIsPrecastDamage)
                {
                    hpPercent = source.CityHealthPoint / maxHP;
                }
                else
                {
                    hpPercent = ((float)source.CityHealthPoint - (float)nPrecastDamageValue) / maxHP;
                }

                // Example: tier 0 (0.44 to 0.97) at 60 of 100 health gives 0.758, rounded to 0.76;
                // with 20 precast damage it gives 0.652, rounded to 0.65. Rounding to hundredths
                // limits writes to visible changes.
                hpPercent = Mathf.Round((minFIllAmount + (maxFillAmount - minFIllAmount) * hpPercent) * 100.0f) / 100.0f;
                if (hpPercent != icon.fillAmount)
                {
                    icon.fillAmount = hpPercent;
                    damageImage.fillAmount = hpPercent;
                }
            }
            else
            {
                labImage.gameObject.SetActive(false);

                if (!iconContainer.activeSelf)
                {
                    iconContainer.SetActive(true);
                }

                // A destroyed city shows sprite 9 for both the icon and its back, fully filled.
                currentUsedImage = newSourceIconImg[9];
                if (icon.sprite != currentUsedImage)
                {
                    icon.sprite = currentUsedImage;
                    iconBack.sprite = currentUsedImage;
                    iconRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                    iconBackRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }

                if (icon.fillAmount != 1)
                {
                    icon.fillAmount = 1;
                }

            }

            // The damage overlay shows only during the game time in which the city was last hit by
            // a disaster; the positive check keeps the default time of 0 from matching, and the
            // overlay copies the current icon sprite.
            if (source.LastDamageByDisasterTime == TimeManager.Instance.gameTime && source.LastDamageByDisasterTime > 0)
            {
                if (!damageImage.gameObject.activeSelf)
                {
                    damageImage.gameObject.SetActive(true);
                }

                if (damageImage.sprite != currentUsedImage)
                {
                    damageImage.sprite = currentUsedImage;
                    damageImageRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }
            }
            else if (damageImage.gameObject.activeSelf)
            {
                damageImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Scale goes linearly from 1 at MinSize down to 0.5 at MaxSize (0.8 with the start
        /// button). Example: MinSize 20, MaxSize 60 and field of view 40 give 0.75, or 0.9 with the
        /// button.
        /// </summary>
        private void _RealizeIconSize()
        {
            float scale = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) /
                    (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2.0f + 1.0f;

            if (_showStartButton)
            {
                scale = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) /
                    (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 5.0f + 1.0f;
            }


            Vector3 transVector = new Vector3(scale, scale, 1.0f);
            if (transVector != this.transform.localScale)
            {
                this.transform.localScale = transVector;
            }

            // The open COP popup is counter-scaled so it keeps panelScale on screen; at a scale of
            // 0.75 it gets about 1.067.
            if (_IsCopShow)
            {
                copContainer.transform.localScale = new Vector3(panelScale / scale, panelScale / scale, 1.0f);
            }
        }

        private float _iconAlpha;

        /// <summary>
        /// Reads 0 whenever the icon container's group is fully transparent, whatever value was
        /// last stored.
        /// </summary>
        public float IconAlpha
        {
            get
            {
                if (IconcontainerCanvasGroup.alpha == 0.0f)
                {
                    return 0.0f;
                }
                else
                {
                    return _iconAlpha;
                }
            }
            private set
            {
                _iconAlpha = value;
            }
        }

        /// <summary>
        /// Hides the icon when the node is turned too far from the camera; the limit is 82 degrees
        /// at MinSize and 67 at MaxSize. It also hides icons projected past 40 pixels beyond either
        /// side or 60 below the screen. Within 10 degrees of the limit all popups fade linearly:
        /// with a limit of 75, an angle of 70 gives alpha 0.5.
        /// </summary>
        private bool _RealizeIconPosition()
        {
            float angle = Vector3.Angle(vectorEarthToCamera, vectorEarthToSource);
            float maxSeeAngle = 82 - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize)) * 15.0f;
            if (angle > maxSeeAngle)
            {
                IconAlpha = 0.0f;
                return false;
            }

            Vector2 iconRealPos = CameraControl.Instance.targetCamera.WorldToScreenPoint(sourceObjPoint);

            float transUpDifAngle = 10.0f;

            if (iconRealPos.x > Screen.width + 40.0f || iconRealPos.x < -40.0f || iconRealPos.y < -60.0f)
            {
                IconAlpha = 0.0f;
                return false;
            }

            // 记录index，这里因为index就是根据离中心点距离确定的，距离越大，index越小
            displayIndex = maxSeeAngle - angle;

            if (angle > maxSeeAngle - transUpDifAngle)
            {
                IconAlpha = ((maxSeeAngle - angle) / transUpDifAngle);
                if (_showStartButton || _isShowDisasterButton)
                {
                    buttonContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    buttonContainer2.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }
                IconcontainerCanvasGroup.alpha = IconAlpha;
                if (_IsCopShow)
                {
                    copContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }
                if (_IsCityShow)
                {
                    cityContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }

                if (source.CO2EffectBehaviour.CO2VFX != null && source.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
                {
                    source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(IconAlpha);
                }
            }
            else
            {
                IconAlpha = 1.0f;
                if (_showStartButton || _isShowDisasterButton)
                {
                    buttonContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    buttonContainer2.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }
                IconcontainerCanvasGroup.alpha = IconAlpha;
                if (_IsCopShow)
                {
                    copContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }
                if (_IsCityShow)
                {
                    cityContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                }

                if (source.CO2EffectBehaviour.CO2VFX != null && source.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
                {
                    source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(IconAlpha);
                }
            }

            Vector3 icxPos = new Vector3();
            // Maps the screen point into the parent canvas's world space through the UI camera;
            // the final position then adds the UI camera's local offset.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(this.transform.parent.GetComponent<RectTransform>(), iconRealPos, UIManager.Instance.UICamera, out icxPos);
            if (this.transform.position != icxPos)
            {
                this.transform.position = icxPos;
            }

            Vector3 tempPos = CameraControl.Instance.uiCamera.transform.localPosition;
            this.transform.position = icxPos + tempPos;

            return true;
        }

        /// <summary>
        /// Drops the COP reaction, destroys the sprite and start-button objects immediately, and
        /// removes the click handlers that Initialize added.
        /// </summary>
        public void OnDestroyIcon()
        {
            wData = null;

            if (SourceSprite.gameObject != null)
            {
                DestroyImmediate(SourceSprite.gameObject);
            }

            if (buttonContainer.gameObject != null)
            {
                DestroyImmediate(buttonContainer.gameObject);
            }

            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
        }
    }
}
