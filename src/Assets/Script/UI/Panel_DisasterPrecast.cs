/*
 * Shows a precast overlay that follows the camera zoom. OnShowPanel attaches the canvas to the
 * popup camera. It then converts the foreground image's anchored position into a 0–1 viewport
 * position and stores it in a static field of DisasterPrecastEffect. Each frame, Update maps the
 * camera's field of view onto a 0–1 factor, then scales both images and fades their alpha by that
 * factor.
 */
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class Panel_DisasterPrecast : UIPanelBase
    {
        public RectTransform Rect_Background;
        public RectTransform Rect_Foreground;
        public Image Image_Background;
        public Image Image_Foreground;
        public Vector3 Image_Background_MaxScale = Vector3.one * 2f;
        public float Image_Background_MinAlpha = 0f;
        public float Image_Background_MaxAlpha = 0.5f;
        public Vector3 Image_Foreground_MaxScale = Vector3.one * 2f;
        public float Image_Foreground_MaxAlpha = 1f;
        public float Image_Foreground_MinAlpha = 0.6f;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Disaster_Precast;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }
        public override void OnShowPanel()
        {
            var canvas = GetComponent<Canvas>();
            canvas.worldCamera = CameraControl.Instance.popupCamera;
            var balloonCanvasScaler = GetComponent<CanvasScaler>();
            // Positions are normalised against the CanvasScaler reference resolution, not the
            // actual screen size.
            var canvasWidth = balloonCanvasScaler.referenceResolution.x;
            var canvasHeight = balloonCanvasScaler.referenceResolution.y;
            // Treats anchoredPosition as an offset from the canvas centre: with width 1920, x = 0
            // gives 0.5 and x = -960 gives 0.
            var t1 = (Image_Foreground.rectTransform.anchoredPosition.x + canvasWidth/2)/canvasWidth;
            var t2 = (Image_Foreground.rectTransform.anchoredPosition.y + canvasHeight/2)/canvasHeight;
            var anchorPos = new Vector3(t1, t2, 0);
            DisasterPrecastEffect.s_ray_viewPos = anchorPos;
        }

        public override void OnHidePanel()
        {

        }

        void Update()
        {
            var min = CameraControl.Instance.MinSize;
            var max = CameraControl.Instance.MaxSize;
            var current = CameraControl.Instance.targetCamera.fieldOfView;
            // t is 0 at MaxSize and 1 at MinSize. With min 20, max 60 and field of view 40, t is
            // 0.5, giving scale 1.5 for a max scale of 2. Lerp clamps t, so values outside the
            // range stay at the ends.
            var t = (max - current) / (max - min);
            Rect_Background.localScale = Vector3.Lerp(Vector3.one, Image_Background_MaxScale, t);
            Rect_Foreground.localScale = Vector3.Lerp(Vector3.one, Image_Foreground_MaxScale, t);
            // At t = 0 the background alpha is 0.5 with the defaults, and it fades to 0 at t = 1.
            var a = Mathf.Lerp(Image_Background_MaxAlpha, Image_Background_MinAlpha, t);
            // Color is a struct, so it is copied, its alpha changed, and the copy assigned back.
            var color = Image_Background.color;
            color.a = a;
            Image_Background.color = color;
            a = Mathf.Lerp(Image_Foreground_MaxAlpha, Image_Foreground_MinAlpha, t);
            color = Image_Foreground.color;
            color.a = a;
            Image_Foreground.color = color;
        }
    }
}
