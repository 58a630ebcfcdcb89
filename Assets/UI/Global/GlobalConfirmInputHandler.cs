/*
 * Turns each press of the UI Confirm action into an activation of whatever the EventSystem has
 * selected. OnConfirmPressed drops the press when nothing is selected or when the current view is
 * still showing. ExecuteConfirm then picks an action by component type: it clicks a Button, flips
 * a Toggle, or opens a TMP or legacy dropdown. Any other selected object falls back to an
 * ISubmitHandler submit event.
 */
using R3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VContainer;

public class GlobalConfirmInputHandler : MonoBehaviour
{
    [Inject]
    public IInput Input;
    [Inject]
    public EventSystem EventSystem;

    [Inject]
    private CurrentViewController _currentViewController;

    void Start()
    {
        Input.GetAction<UIAction>(UIAction.Confirm)
            .Pressed()
            .Subscribe(_ =>
            {
                OnConfirmPressed();
            })
            .AddTo(this);
    }

    private void OnConfirmPressed()
    {
        if (EventSystem == null || EventSystem.currentSelectedGameObject == null)
        {
            return;
        }

        var currentView = _currentViewController.GetCurrentView();
        // A null current view does not block; only a view that exists but is not yet fully shown
        // swallows the press.
        if (currentView != null && !currentView.IsFullyShown)
        {
            return;
        }

        var selectedObject = EventSystem.currentSelectedGameObject;
        ExecuteConfirm(selectedObject);
    }

    private void ExecuteConfirm(GameObject selectedObject)
    {
        var selectable = selectedObject.GetComponent<Selectable>();
        // Only the first Selectable on the object is checked, and a non-interactable one ends
        // here, before the ISubmitHandler fallback.
        if (selectable == null || !selectable.interactable)
        {
            return;
        }

        if (selectable is Button button)
        {
            button.onClick.Invoke();
            return;
        }

        if (selectable is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
            return;
        }

        if (selectable is TMPro.TMP_Dropdown dropdown)
        {
            dropdown.Show();
            return;
        }

        if (selectable is Dropdown legacyDropdown)
        {
            legacyDropdown.Show();
            return;
        }

        var submitHandler = selectedObject.GetComponent<ISubmitHandler>();
        if (submitHandler != null)
        {
            var eventData = new BaseEventData(EventSystem);
            submitHandler.OnSubmit(eventData);
        }
    }
}
