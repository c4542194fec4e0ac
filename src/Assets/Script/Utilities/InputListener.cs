/*
 * Relays Unity's click and drag callbacks on its object as C# events, so other code can subscribe
 * without writing its own handler component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Script.Utilities
{
    /// <summary>Passes the pointer and drag events of its object on to subscribers.</summary>
    public class InputListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Callback<PointerEventData> onPointerClick;
        public event Callback<PointerEventData> onBeginDrag;
        public event Callback<PointerEventData> onDrag;
        public event Callback<PointerEventData> onEndDrag;

        /// <summary>
        /// Returns the existing listener or adds one, so repeated calls share one component and its
        /// subscribers.
        /// </summary>
        public static InputListener Get(GameObject go)
        {
            return go.GetComponent<InputListener>() ?? go.AddComponent<InputListener>();
        }

        /// <summary>
        /// Each handler does nothing when no one has subscribed.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (onPointerClick != null) onPointerClick(eventData); }

        public void OnBeginDrag(PointerEventData eventData) { if (onBeginDrag != null) onBeginDrag(eventData); }

        public void OnDrag(PointerEventData eventData) { if (onDrag != null) onDrag(eventData); }

        public void OnEndDrag(PointerEventData eventData) { if (onEndDrag != null) onEndDrag(eventData); }
    }
}
