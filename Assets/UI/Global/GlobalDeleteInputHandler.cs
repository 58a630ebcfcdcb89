/*
 * Forwards each UI Delete press to the current view, but only if that view implements
 * IDeleteInputHandler and is fully shown. A view that is still showing swallows the press. With no
 * current view nothing happens, though the press is still logged.
 */
using R3;
using UnityEngine;
using VContainer;

public class GlobalDeleteInputHandler : MonoBehaviour
{
    [Inject]
    public IInput Input;

    [Inject]
    private CurrentViewController _currentViewController;

    void Start()
    {
        Input.GetAction<UIAction>(UIAction.Delete)
            .Pressed()
            .Subscribe(_ =>
            {
                OnDeletePressed();
            })
            .AddTo(this);
    }

    private void OnDeletePressed()
    {
        var currentView = _currentViewController.GetCurrentView();
        Debug.Log($"[GlobalDeleteInputHandler] Delete input pressed. Current view: {(currentView != null ? currentView.name : "null")}");

        if (currentView != null && !currentView.IsFullyShown)
        {
            return;
        }

        if (currentView is IDeleteInputHandler handler)
        {
            handler.OnDeleteInput();
        }
    }
}
