// Stand-in for UnityEngine.RectTransform's layout members (the Unity engine is not available here): anchors and
// pivot are taken as centred, so anchoredPosition is the local position's x and y.
namespace UnityEngine
{
    public partial class RectTransform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
