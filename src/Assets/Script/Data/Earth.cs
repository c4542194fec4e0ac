/*
 * Passes Unity pointer events on the globe to subscribers through three events: down, up and
 * click. Clicks are dropped while eventData reports dragging, so a drag that ends over the globe
 * does not count as a tap. The drag handler interfaces have empty bodies. Implementing them still
 * makes this object the EventSystem's drag target, which is how eventData.dragging gets set.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    public class Earth : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler, IEndDragHandler, IBeginDragHandler
    {

        public event Callback<PointerEventData> onPointerDown = null;
        public event Callback<PointerEventData> onPointerUp = null;
        public event Callback<PointerEventData> onPointerClick = null;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null)
            {
                onPointerDown(eventData);
            }
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null)
            {
                onPointerUp(eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.dragging)
            {
                return;
            }
            if (onPointerClick != null)
            {
                onPointerClick(eventData);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {

        }        
            
        public void OnDrag(PointerEventData eventData)
        {
        }
    }
}
