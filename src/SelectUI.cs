/*
 * Makes this object the EventSystem selection on a select event or when the pointer enters it, so
 * mouse hover and keyboard or gamepad focus stay on one element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectUI : MonoBehaviour, ISelectHandler, IPointerEnterHandler {

    public void OnSelect(BaseEventData eventData) {
        if (eventData.selectedObject != gameObject) {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (eventData.selectedObject != gameObject) {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

}
