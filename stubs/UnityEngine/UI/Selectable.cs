// Stand-in for UnityEngine.UI's selectables (the Unity engine is not available here): Selectable, Button and
// InputField. A button calls its onClick listeners when onClick.Invoke() is called or it is clicked.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The nearest active interactable selectable below this one, scored as Unity's automatic navigation.</summary>
        /// Layouts are not computed here: of selectables at the same spot, the next one made counts as below.
        public Selectable FindSelectableOnDown()
        {
            Selectable best = null; float bestScore = 0f;
            var all = FindObjectsOfType<Selectable>();
            foreach (var s in all)
            {
                if (s == this || !s.interactable) continue;
                var d = s.transform.position - transform.position;
                if (-d.y <= 0f) continue;
                float score = -d.y / d.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best ?? all.SkipWhile(s => s != this).Skip(1).FirstOrDefault(s => s.interactable && s.transform.position == transform.position);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        // Read-only, so a clone gets its own event: runtime listeners are not copied, as in Unity.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public string text { get; set; } = "";

        public virtual void OnPointerClick(PointerEventData eventData) => EventSystem.current?.SetSelectedGameObject(gameObject, eventData);
    }
}
