/*
 * Keeps an on-screen marker over one globe region while a region-requirement world reaction
 * targets that region. Initialize builds a hidden anchor object at the region's link point and
 * subscribes to globe and screen clicks. Each call to UpdateRRIcon runs _CheckRRState to find the
 * matching reaction, then projects the anchor to screen space, fades or hides it near the globe's
 * edge, fills the progress image and refreshes the popup if open. wData, _IsPopupShowing and
 * playAnim carry state between calls. OnDestroyIcon undoes Initialize.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Script.UI
{
    public class RequirementIcon : MonoBehaviour
    {
        #region Datafields

        /// <summary>
        /// Used twice: as the pixel margin past the left and right screen edges before the icon
        /// hides, and as extra padding added to the popup height in SetLayout.
        /// </summary>
        const float panelHeightBuff = 40.0f;
        /// <summary>
        /// Also used twice: as the width in degrees of the fade band in _RealizeIconPosition, and
        /// as the vertical gap between the text and image in SetLayout.
        /// </summary>
        const float localHeightBuff = 10.0f;

        public Image icon;
        public int regionId;

        public GameObject panelContent;
        public Text panelTitleText;
        public Text panelContentText;
        public Text panelTimeText;
        public Image iconProgress;
        public GameObject panelContainer;
        public GameObject iconContainer;
        public GameObject gotoButton;

        /// <summary>
        /// Anchor whose world position is projected each update; _RealizeIconPosition reads it
        /// without a null check, so Initialize must run first.
        /// </summary>
        [HideInInspector] public GameObject regionObj;

        protected bool _IsPopupShowing;
        /// <summary>
        /// Reaction currently matched to this region, or null when none is active; a change from
        /// non-null to null is what fires the success/fail animation once.
        /// </summary>
        protected WorldReactionData wData;

        protected Animator completeAnim;
        /// <summary>
        /// True from the end of a reaction until HideIconContainer finishes, so _CheckRRState keeps
        /// repositioning the icon while _UpdateIcon returns early.
        /// </summary>
        protected bool playAnim;
        protected CanvasGroup iconContainerCanvas;

        public float panelScale = 1.0f;
        public GameObject panelTitle;
        public GameObject panelText;
        public GameObject panelImage;
        public GameObject panelTime;
        public GameObject panelButton;

        /// <summary>
        /// ShowPopup picks one of these two vertical offsets and one of the horizontal ones below,
        /// placing the panel on the side away from the icon.
        /// </summary>
        public float downY = -50f;
        public float upY = 143f;

        public float leftX = -243f;
        public float rightX = 243f;

        /// <summary>
        /// ZOffset moves the projected point away from the globe's centre; XOffset shifts the
        /// anchor sideways in Initialize.
        /// </summary>
        public float ZOffset = 0.1f;
        public float XOffset = -15;

        #endregion

        #region Properties

        /// <summary>
        /// 圖示是否可視
        /// </summary>
        public bool isVisible {
            get {
                // True only if this object is active and at least one of the two containers is
                // active.
                return gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// The refresh runs only when callers invoke this method; the class has no per-frame hook
        /// of its own.
        /// </summary>
        public void UpdateRRIcon()
        {
            _UpdateIcon();
        }

        public virtual void Initialize()
        {
            if (regionObj != null)
                Destroy(regionObj);
            // A fresh anchor replaces any earlier one, which is destroyed first so repeated calls
            // leave no stray objects.
            regionObj = new GameObject();
            regionObj.name = "RequirementIconPoint_" + regionId;

            regionObj.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
            // After LookAt the anchor's local forward points at the globe's centre, so the local X
            // translation moves it along the surface tangent rather than in or out.
            regionObj.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            regionObj.transform.Translate(new Vector3(XOffset, 0, 0), Space.Self);

            completeAnim = iconContainer.GetComponent<Animator>();
            iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();

            _IsPopupShowing = false;
            panelContainer.SetActive(false);
            // Any earlier pair is removed first, so each icon holds one pair for OnDestroyIcon to remove.
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
        }

        protected void OnClickScreen(object sender, ScreenClickEventArgs args) {
            // Clicks on this icon's own children or on an object tagged TimeBoard leave the popup
            // open; any other screen click, including one with no target, closes it.
            if (args.onClickGameObj != null) {
                if (args.onClickGameObj.transform.IsChildOf(transform) || args.onClickGameObj.tag == "TimeBoard") {
                    return;
                }
            }
            HidePopup();
        }

        protected void OnClickEarth(object obj, EarthClickEventArgs args) {
            HidePopup();
        }
        #endregion

        #region RealizeIcon
        private void _UpdateIcon()
        {
            // With no matching reaction nothing else runs; during the completion animation
            // _CheckRRState still positions the icon itself.
            if (!_CheckRRState())
                return;

            bool isIconShow = _RealizeIconPosition();
            if (isIconShow)
                _RealizeBackImage(); // 進度條
            if (_IsPopupShowing)
                _UpdatePopupPanel(); // 說明panel
        }

        /// <summary>
        /// Scans activeReactionList for REGION_REQUIREMENT entries whose affectRegionId equals
        /// regionId; if several match, the last one ends up in wData. Returns whether any matched.
        /// </summary>
        protected virtual bool _CheckRRState() {
            bool needShow = false;
            for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++) {
                WorldReactionType type = WorldManager.Instance.activeReactionList[i].type;
                if (type != WorldReactionType.REGION_REQUIREMENT) continue;

                if (WorldManager.Instance.activeReactionList[i].affectRegionId == this.regionId) {
                    needShow = true;
                    // A reaction newly appearing cancels a pending hide and turns the container
                    // off and on so its Animator starts over from its default state.
                    if (wData == null) {
                        StopCoroutine("HideIconContainer");
                        if (iconContainer.activeSelf) {
                            iconContainer.SetActive(false);
                            iconContainer.SetActive(true);
                        }
                    }
                    wData = WorldManager.Instance.activeReactionList[i];
                }
            }

            // The reaction just ended: play success or fail, schedule the hide and clear wData so
            // this branch runs only once per reaction.
            if (!needShow) {
                if (wData != null) {
                    if (completeAnim != null) {
                        playAnim = true;
                        completeAnim.StopPlayback();
                        if (wData.result == WorldReactionData.ResultType.SUCCESS) {
                            completeAnim.SetTrigger("success");
                        } else {
                            completeAnim.SetTrigger("fail");
                        }
                    }
                    // Started by name so that the StopCoroutine("HideIconContainer") call above
                    // can cancel it.
                    StartCoroutine("HideIconContainer");
                    wData = null;
                }

                HidePopup();
            }

            // Keeps the icon tracking the globe while the animation plays, even though false is
            // returned and _UpdateIcon stops.
            if (playAnim)
                _RealizeIconPosition();
            return needShow;
        }

        protected IEnumerator HideIconContainer() {
            // After 2.5 seconds the container is hidden and playAnim cleared, which ends the extra
            // repositioning in _CheckRRState.
            yield return new WaitForSeconds(2.5f);
            iconContainer.SetActive(false);
            playAnim = false;
        }

        public void OnClickShortcutButton() {
            // Ignored while a sequence runs or when no reaction is matched; otherwise opens the
            // ability panel on this region's tab.
            if (WorldManager.Instance.IsSequenceStart)
                return;
            if (wData == null)
                return;

            Panel_AbilityMap abPanel = UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability, true, false) as Panel_AbilityMap;
            abPanel.OnChooseTab(wData.affectRegionId, true);
        }

        private Vector3 GetHintWorldPos(Vector3 earthPos, Vector3 cameraPos, Vector3 disaterPos) {
            //VectorEarthCtoCamera
            Vector3 vectorEarthCtoCamera = earthPos - cameraPos;

            // ProjectionDR = VectorEarthCtoCamera @ VectorEarthCtoDR
            Vector3 vectorEarthCtoDR = disaterPos - earthPos;
            float dot = Vector3.Dot(vectorEarthCtoCamera, vectorEarthCtoDR);
            float k = dot / vectorEarthCtoCamera.sqrMagnitude;
            Vector3 projDR = vectorEarthCtoCamera * k;

            // DisasterToProjectDR = VectorEarthCtoDR - ProjectionDR
            Vector3 drToProjDR = vectorEarthCtoDR - projDR;

            // Normal = normalized(DisasterToProjectDR)
            Vector3 normal = drToProjDR.normalized;

            // Y = sqrt((L^2 * R^2) / (L^2 - R^2))
            float r = 63.71f;
            float r2 = r * r;
            float l2 = vectorEarthCtoCamera.sqrMagnitude;
            float y2 = (r2 * l2) / (l2 - r2);
            float y = Mathf.Sqrt(y2);

            // DisasterWorldPosition = Normal * Y + EarthPosition
            Vector3 result = normal * y + earthPos;
            return result;
        }

        private void _RealizeBackImage()
        {
            if (wData == null)
                return;
            
            // Fill grows as the countdown runs down: countdownTurn 3 of maxCountdown 12 gives 1 -
            // 0.25 = 0.75.
            float ratio = 1f - ((float)wData.countdownTurn / (float)wData.maxCountdown);
            iconProgress.fillAmount = ratio;
        }

        protected bool _RealizeIconPosition()
        {
            // The anchor position moved ZOffset units directly away from the globe's centre, so
            // the projected point sits just above the surface.
            Vector3 targetPos = regionObj.transform.position - (CameraControl.Instance.EarthCenterPosition - regionObj.transform.position).normalized * ZOffset;
            Vector2 iQuiryPosition =  CameraControl.Instance.targetCamera.WorldToScreenPoint(targetPos);

            Vector3 worldVec = regionObj.transform.position - CameraControl.Instance.EarthCenterPosition;
            // Angle between the globe-to-camera direction and the globe-to-anchor direction; 0
            // means the region faces the camera head-on.
            float curAngle = Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, worldVec);
            const float allowAngle = 82;

            // The visibility limit falls linearly from 82 degrees at MinSize field of view to 67
            // at MaxSize; halfway between gives 82 - 7.5 = 74.5.
            float fixedAngle = allowAngle - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;
            float localBuff = localHeightBuff;

            // Hidden when past the limit, more than 40 pixels beyond the left or right edge, or
            // more than 60 pixels below the bottom; the top edge is not checked.
            if (curAngle > fixedAngle || iQuiryPosition.x > Screen.width + panelHeightBuff || iQuiryPosition.x < -panelHeightBuff || iQuiryPosition.y < -60f) {
                if (iconContainer.activeSelf)
                    iconContainer.SetActive(false);
                if (panelContainer.activeSelf)
                    panelContainer.SetActive(false);
                return false;
            }else {
                // Inside the last 10 degrees both containers fade linearly: limit 74.5 and angle
                // 70 give alpha (74.5 - 70) / 10 = 0.45.
                if (curAngle > fixedAngle - localBuff) {
                    if (!iconContainer.activeSelf)
                        iconContainer.SetActive(true);
                    if (_IsPopupShowing) {
                        if (!panelContainer.activeSelf)
                            panelContainer.SetActive(true);
                        panelContainer.GetComponent<CanvasGroup>().alpha = (fixedAngle - curAngle) / localBuff;
                    }
                    if (null == iconContainerCanvas)
                        iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();
                    iconContainerCanvas.alpha = (fixedAngle - curAngle) / localBuff;
                }else {
                    if (!iconContainer.activeSelf)
                        iconContainer.SetActive(true);
                    if (_IsPopupShowing) {
                        if (!panelContainer.activeSelf)
                            panelContainer.SetActive(true);
                        panelContainer.GetComponent<CanvasGroup>().alpha = 1;
                    }
                    if (null == iconContainerCanvas)
                        iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();
                    iconContainerCanvas.alpha = 1;
                }
            }

            Vector3 worldPoint;
            // Maps the screen point onto the parent RectTransform's plane through the UI camera,
            // giving the world position where the icon is placed.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), iQuiryPosition, UIManager.Instance.UICamera, out worldPoint);

            // Icon scale runs from 1 at MinSize to 0.5 at MaxSize; halfway gives 0.75, and the
            // open panel then gets panelScale / 0.75, about 1.33 when panelScale is 1.
            float localScalar = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2 + 1;
            if (_IsPopupShowing) {
                panelContainer.transform.localScale = new Vector3(panelScale / localScalar, panelScale / localScalar, 1);
            }
            transform.localScale = new Vector3(localScalar, localScalar, 1);
            if (transform.position != worldPoint)
                transform.position = worldPoint;
            
            return true;
        }
        #endregion

        #region Popup
        private void ShowPopup()
        {
            // Also closes the HUD's description panel, then positions, fills and lays out this
            // popup.
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (hud != null) {
                hud.DeactiveDescriptionPanel();
            }

            Vector3 temp = panelContent.transform.localPosition;
            // An icon above local y 20 puts the panel below it; an icon right of centre puts the
            // panel to its left, and the reverse otherwise.
            if (transform.localPosition.y > 20.0f)
                temp.y = downY;
            else
                temp.y = upY;
            if (transform.localPosition.x > 0)
                temp.x = leftX;
            else
                temp.x = rightX;
            panelContent.transform.localPosition = temp;
            _UpdatePopupPanel();
            _IsPopupShowing = true;
            if (!panelContainer.activeSelf)
                panelContainer.SetActive(true);

            StartCoroutine(SetLayout());
        }

        /// <summary>
        /// Waits one frame so the sizes read reflect the texts just set, then stacks the parts:
        /// image 10 below the text, time under the image, button under the time, and sets the panel
        /// height to their sum plus 40, counting the button only when active.
        /// </summary>
        IEnumerator SetLayout()
        {
            yield return null;
            float totalHeight = panelTitle.GetComponent<RectTransform>().sizeDelta.y
                                + panelText.GetComponent<RectTransform>().sizeDelta.y
                                + panelImage.GetComponent<RectTransform>().sizeDelta.y
                                + panelTime.GetComponent<RectTransform>().sizeDelta.y;
            if(panelButton.activeSelf)
                totalHeight += panelButton.GetComponent<RectTransform>().sizeDelta.y;
            totalHeight += panelHeightBuff;
            Vector2 newSize = panelContent.GetComponent<RectTransform>().sizeDelta;
            panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, totalHeight);

            Vector2 pos = panelImage.transform.localPosition;
            pos.y = panelText.transform.localPosition.y - panelText.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
            panelImage.transform.localPosition = pos;

            pos = panelTime.transform.localPosition;
            pos.y = panelImage.transform.localPosition.y - panelImage.GetComponent<RectTransform>().sizeDelta.y;
            panelTime.transform.localPosition = pos;

            pos = panelButton.transform.localPosition;
            pos.y = panelTime.transform.localPosition.y - panelTime.GetComponent<RectTransform>().sizeDelta.y;
            panelButton.transform.localPosition = pos;
        }

        public void HidePopup()
        {
            // Clearing the flag also stops _UpdateIcon refreshing the texts and keeps
            // _RealizeIconPosition from reactivating the panel.
            _IsPopupShowing = false;
            if (panelContainer.activeSelf)
                panelContainer.SetActive(false);
        }

        // OnClick icon
        public void OnClick()
        {
            // Clicks are ignored while a sequence runs; otherwise each click toggles the popup.
            if (WorldManager.Instance.IsSequenceStart)
                return;

            if (_IsPopupShowing)
                HidePopup();
            else
                ShowPopup();
        }

        /// <summary>
        /// With no modified abilities, the profit wording is used and the goto button hidden;
        /// otherwise the button shows and the text also names locGroupName. The region name comes
        /// from the key LOC_UI_Ability_Tab_ plus affectRegionId.
        /// </summary>
        private void _UpdatePopupPanel() {
            if (wData == null)
                return;

            string title = string.Empty;
            string content = string.Empty;

            if (wData.modifyAblities.Count == 0) {
                gotoButton.SetActive(false);
                title = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_title_profit");
                content = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_description_profit"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + wData.affectRegionId));
            }
            else {
                if (!gotoButton.activeSelf)
                    gotoButton.SetActive(true);
                title = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_title");
                content = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_description"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + wData.affectRegionId),
                    LocalizationManager.Instance.GetText(wData.locGroupName));
            }

            panelTitleText.text = title;
            panelContentText.text = content;
            panelTimeText.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_countdown"), wData.countdownTurn);
        }

        #endregion

        /// <summary>
        /// Counterpart to Initialize: destroys the anchor and removes both click handlers so
        /// EventManager no longer calls into this icon.
        /// </summary>
        public void OnDestroyIcon() {
            if (regionObj != null)
                Destroy(regionObj);
            regionObj = null;
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
        }
    }
}
