/*
 * Places a UI marker over a harbor on each UpdateHarborIcon call and sets needToShow from the
 * viewing angle; Initialize must run first to supply the harbor object.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    /// <summary>Harbor marker: follows its harbor on screen and asks to be shown while the harbor faces the camera.</summary>
    public class HarborIcon : MonoBehaviour
    {
        public Image icon;
        public int id;
        public bool needToShow;
        public float allowAngle = 80f;
        protected GameObject _harborObj;

        public void Initialize(int harborId, GameObject harborObj)
        {
            id = harborId;
            _harborObj = harborObj;
            needToShow = false;
        }

        public void UpdateHarborIcon()
        {
            CameraControl cameraControl = CameraControl.Instance;
            Vector3 position = _harborObj.transform.position;
            // The marker is shown when the harbor lies within allowAngle degrees of the
            // earth-to-camera direction, measured from the earth's centre; e.g. 60° passes and
            // 100°, on the far side, fails.
            needToShow = Vector3.Angle(cameraControl.vectorEarthToCamera, position - cameraControl.EarthCenterPosition) < allowAngle;
            Vector3 worldPoint;
            // Projects the harbor through the scene camera to the screen, then back into the
            // parent's rectangle plane through the UI camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(),
                cameraControl.targetCamera.WorldToScreenPoint(position), UIManager.Instance.UICamera, out worldPoint);
            transform.position = worldPoint;
        }
    }
}
