using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Tab moves focus to the Selectable below the current one. When there is none below, focus wraps
/// to the EventSystem's first selected object.
/// </summary>
public class InputNavigator : MonoBehaviour {
    
    private EventSystem system;

	// Use this for initialization
	void Start () {
        system = EventSystem.current;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // When nothing carrying a Selectable is selected, focus goes to the first selected object.
            GameObject current = system.currentSelectedGameObject;
            Selectable currentSelectable = current != null ? current.GetComponent<Selectable>() : null;
            Selectable next = currentSelectable != null ? currentSelectable.FindSelectableOnDown() : null;

            if (next != null)
            {

                InputField inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                {
                    inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

                }

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
            else
            {
                system.SetSelectedGameObject(system.firstSelectedGameObject, new BaseEventData(system));

            }
        } 
	}
}
