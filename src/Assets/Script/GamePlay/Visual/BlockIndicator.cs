/*
 * Shows a marker for a block on the globe, drawn on the earth UI camera's canvas. Each frame, the
 * marker is positioned over its block, faded out near the visible horizon, and hidden when the
 * camera's field of view goes past a threshold. Initialize sets the landscape icon and label and
 * leaves the marker inactive. ShowDisasterIcon and HideDisasterIcon swap the landscape icon for a
 * disaster icon and then restore the active state cached before the swap.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;

namespace Assets.Script.GamePlay.Visual {
    
    /// <summary>
    /// The indicator for a block which is triggered the key block disaster.
    /// </summary>
    public class BlockIndicator : MonoBehaviour {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Image disasterImage;

        [SerializeField]
        private Text text;
		
        [SerializeField]
        private CanvasGroup canvasGroup;
		
        [SerializeField]
        private RectTransform rect;

        private GameObject _belongBlock;
        /// <summary>
        /// Holds whether the marker was active before ShowDisasterIcon forced it on.
        /// HideDisasterIcon restores this value.
        /// </summary>
        private bool _activeCache;

        void Start() {

        }

        void Update() {
            _UpdatePosition();
            _UpdateVisibility();
        }

        public void Initialize(ELandscapeType type) {
	        GetComponent<Canvas>().worldCamera = CameraControl.Instance.earthUICamera;
	        // A landscape with no sprite setting gets a fully transparent image, so no stale
	        // sprite is shown.
	        if (WorldManager.Instance.LandscapeSpriteSetting.ContainsKey(type)) {
		        image.sprite = WorldManager.Instance.LandscapeSpriteSetting[type];		
                image.color = new Color(1f, 1f, 1f, 1f);
	        } else {
                image.sprite = null;		
                image.color = new Color(1f, 1f, 1f, 0f);
	        }

	        if (WorldManager.Instance.LandscapeTextSetting.ContainsKey(type)) {
		        text.text = WorldManager.Instance.LandscapeTextSetting[type];
	        } else {
		        text.text = string.Empty;
	        }
            disasterImage.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Set related game object.
        /// </summary>
        public void SetBelongBlock(GameObject obj) {
            _belongBlock = obj;
        }

        /// <summary>
        /// Show the disaster icon.
        /// </summary>
        public void ShowDisasterIcon(Sprite sprite) {
            disasterImage.sprite = sprite;
            disasterImage.gameObject.SetActive(true);
            image.gameObject.SetActive(false);
            // The active state must be cached before SetActive(true), or Hide would always leave
            // the marker visible.
            _activeCache = gameObject.activeSelf;
            gameObject.SetActive(true);

            // judge whether show this disasterImage
            if (CameraControl.Instance.targetCamera.fieldOfView > DisasterManager.Instance.FOV_ShowKeyblockIcon) {
                disasterImage.enabled = false;
            }
        }

        /// <summary>
        /// Hide the disaster icon.
        /// </summary>
        public void HideDisasterIcon() {
            disasterImage.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
            gameObject.SetActive(_activeCache);
        }

        /// <summary>
        /// Returns false, without moving the marker, before a start region is chosen or when no
        /// block has been set.
        /// </summary>
        private bool _UpdatePosition() {
            if (!WorldManager.Instance.StartRegionChoosed) {
                return false;
            }

            float _gap = 10f;
            if (_belongBlock == null) {
                return false;
            }
            var screenPos = (Vector2)CameraControl.Instance.targetCamera.WorldToScreenPoint(_belongBlock.transform.position);
            Vector3 beishu = _belongBlock.transform.position - CameraControl.Instance.EarthCenterPosition;
            Vector3 _camareBeishu = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
            // This is the angle at the earth centre between the camera and the block. Larger
            // values mean the block is nearer the far side of the globe.
            var toCurrentAngle = Vector3.Angle(_camareBeishu, beishu);
            // The horizon cut-off goes down from 82 to 67 degrees as the field of view grows from
            // MinSize to MaxSize. For example, halfway between them gives 74.5.
            float _overEarthAngle = 82f - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize)) * 15f;

            // Blocks beyond the horizon, more than 40 px past either side, or more than 60 px
            // below the screen are hidden. No upper screen bound is checked.
            if (toCurrentAngle > _overEarthAngle || screenPos.x > Screen.width + 40 || screenPos.x < -40 || screenPos.y < -60) {
                canvasGroup.alpha = 0f;
                return false;
            } else {
                if (toCurrentAngle > _overEarthAngle - _gap) {
                    // The marker fades over the last 10 degrees. With a cut-off of 82 and an angle
                    // of 77, alpha is 0.5.
                    canvasGroup.alpha = (_overEarthAngle - toCurrentAngle) / _gap;
                } else {
                    canvasGroup.alpha = 1f;
                }
            }

            Vector3 _viewPort = CameraControl.Instance.targetCamera.WorldToViewportPoint(_belongBlock.transform.position);
            var width = GetComponent<RectTransform>().rect.width;
            var height = GetComponent<RectTransform>().rect.height;
            // The viewport point is centred and scaled by this canvas's rect. For example,
            // viewport x 0.75 on a 1920-wide rect gives x = 480.
            rect.anchoredPosition = new Vector3((_viewPort.x - 0.5f) * width, (_viewPort.y - 0.5f) * height, 0f);
            return true;
        }
        
        private void _UpdateVisibility() {
            // When zoomed out past the threshold, the icon, label and disaster icon are all
            // disabled but the marker stays active.
            if (CameraControl.Instance.targetCamera.fieldOfView > DisasterManager.Instance.FOV_ShowKeyblockIcon) {
                image.enabled = false;
                text.enabled = false;
                disasterImage.enabled = false;
            } else {
                image.enabled = true;
                text.enabled = true;
                disasterImage.enabled = true;
            }
        }
    }
}
