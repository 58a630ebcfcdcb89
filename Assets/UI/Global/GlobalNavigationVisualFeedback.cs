/*
 * Gives keyboard or gamepad selection the same hover look as the mouse by faking pointer exit and
 * enter events on Selectables. LateUpdate compares the EventSystem's selection with the one stored
 * last frame. On a change it calls OnSelectionChanged and then stores the new selection. The old
 * Selectable always gets an exit, while the new one gets an enter only if it is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventSystem))]
public class GlobalNavigationVisualFeedback : MonoBehaviour
{
    private EventSystem eventSystem;
    private GameObject lastSelectedGameObject;

    private void Awake()
    {
        eventSystem = GetComponent<EventSystem>();
    }

    private void LateUpdate()
    {
        if (eventSystem == null)
        {
            return;
        }

        var currentSelected = eventSystem.currentSelectedGameObject;

        // Polling once per frame means several selection changes within one frame collapse into
        // one exit for last frame's object and one enter for the current one.
        if (currentSelected != lastSelectedGameObject)
        {
            OnSelectionChanged(lastSelectedGameObject, currentSelected);
            lastSelectedGameObject = currentSelected;
        }
    }

    private void OnSelectionChanged(GameObject oldSelection, GameObject newSelection)
    {
        if (oldSelection != null)
        {
            var oldSelectable = oldSelection.GetComponent<Selectable>();
            if (oldSelectable != null)
            {
                SimulatePointerExit(oldSelectable);
            }
        }

        if (newSelection != null)
        {
            var newSelectable = newSelection.GetComponent<Selectable>();
            if (newSelectable != null && newSelectable.interactable)
            {
                SimulatePointerEnter(newSelectable);
            }
        }
    }

    private void SimulatePointerEnter(Selectable selectable)
    {
        var pointerData = new PointerEventData(eventSystem);
        selectable.OnPointerEnter(pointerData);
    }

    private void SimulatePointerExit(Selectable selectable)
    {
        var pointerData = new PointerEventData(eventSystem);
        selectable.OnPointerExit(pointerData);
    }
}
