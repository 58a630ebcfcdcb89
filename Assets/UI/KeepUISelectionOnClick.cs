/*
 * Keeps clicks on empty space inside this UI from losing the selection. Awake adds a transparent
 * full-size Button as the first child, which catches clicks that hit nothing else. Update
 * remembers the latest selected object under this transform other than that button. When the
 * background is clicked, the remembered object is reselected and, if it is an interactable Button,
 * also clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VContainer;

public class KeepUISelectionOnClick : MonoBehaviour
{
    [Inject] public EventSystem EventSystem;
    
    private GameObject backgroundButton;
    private GameObject lastSelectedGameObject;

    private void Awake()
    {
        CreateBackgroundButton();
    }

    private void Update()
    {
        var currentSelected = EventSystem.currentSelectedGameObject;
        
        // Excluding the background button matters: clicking it makes it the selection, and storing
        // it would lose the object to restore.
        if (currentSelected != null && 
            currentSelected != backgroundButton && 
            currentSelected.transform.IsChildOf(transform))
        {
            lastSelectedGameObject = currentSelected;
        }
    }

    private void CreateBackgroundButton()
    {
        backgroundButton = new GameObject("BackgroundClickHandler");
        backgroundButton.transform.SetParent(transform, false);
        // As first sibling it draws behind the other children and only receives raycasts that pass
        // through them.
        backgroundButton.transform.SetAsFirstSibling();

        var rectTransform = backgroundButton.AddComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.anchoredPosition = Vector2.zero;

        var image = backgroundButton.AddComponent<Image>();
        // Zero alpha but still a raycast target, so it stays invisible yet clickable.
        image.color = new Color(0, 0, 0, 0);
        image.raycastTarget = true;

        var button = backgroundButton.AddComponent<Button>();
        // No transition keeps it from tinting when selected or pressed.
        button.transition = Selectable.Transition.None;
        button.onClick.AddListener(OnBackgroundClicked);
    }

    private void OnBackgroundClicked()
    {
        _Logger.Log($"[KeepUISelectionOnClick] Background clicked. Last selected: {(lastSelectedGameObject != null ? lastSelectedGameObject.name : "null")}");
        
        if (lastSelectedGameObject == null)
            return;

        var button = lastSelectedGameObject.GetComponent<Button>();
        // An interactable Button is reselected and clicked; any other interactable Selectable is
        // only reselected, and a non-interactable one is left alone.
        if (button != null && button.interactable)
        {
            EventSystem.SetSelectedGameObject(lastSelectedGameObject);
            button.onClick.Invoke();
        }
        else if (lastSelectedGameObject.TryGetComponent<Selectable>(out var selectable) && selectable.interactable)
        {
            EventSystem.SetSelectedGameObject(lastSelectedGameObject);
        }
    }

    private void OnDestroy()
    {
        if (backgroundButton != null)
        {
            Destroy(backgroundButton);
        }
    }
}
