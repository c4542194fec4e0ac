/*
 * Region-requirement icon that builds its anchor lazily inside _CheckRRState instead of in
 * Initialize, and without the sideways XOffset shift. Initialize only removes any earlier anchor,
 * caches components, hides the popup and resubscribes the click handlers. Matching, completion
 * animation and hiding follow the base class unchanged.
 */
#region

using Assets.Script.Cameras;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Script.UI {
    public class RequirementIcon_Scenario4 : RequirementIcon {
        public override void Initialize()
        {
            // No new anchor is built here; _CheckRRState creates it once regionObj reads as null.
            if (regionObj != null)
                Destroy(regionObj);

            completeAnim = iconContainer.GetComponent<Animator>();
            iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();

            _IsPopupShowing = false;
            panelContainer.SetActive(false);
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
        }

        /// <summary>
        /// Same reaction scan as the base, plus lazy anchor creation.
        /// </summary>
        protected override bool _CheckRRState() {
            bool needShow = false;
            for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++) {
                WorldReactionType type = WorldManager.Instance.activeReactionList[i].type;
                if (type != WorldReactionType.REGION_REQUIREMENT) continue;

                if (WorldManager.Instance.activeReactionList[i].affectRegionId == this.regionId) {
                    needShow = true;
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

            // Built before the ended-reaction branch, so the repositioning during the completion
            // animation always has an anchor to project.
            if (regionObj == null) {
                regionObj = new GameObject();
                regionObj.name = "RequirementIconPoint_" + regionId;

                regionObj.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
                regionObj.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            }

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
                    StartCoroutine("HideIconContainer");
                    wData = null;
                }

                HidePopup();
            }

            if (playAnim)
                _RealizeIconPosition();
            return needShow;
        }

    }
}
