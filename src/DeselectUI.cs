/*
 * Each frame, selects defaultButton whenever the event system has nothing selected, keeping a
 * navigation focus.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class DeselectUI : MonoBehaviour
{
    public GameObject defaultButton;

    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(defaultButton);
        }
    }
}
