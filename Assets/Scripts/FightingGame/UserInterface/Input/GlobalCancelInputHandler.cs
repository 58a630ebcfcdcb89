/*
 * Routes the UI Cancel action to the current view. A press either goes to the view's own cancel
 * override or pops the view from its controller. A busy flag and a 0.1 second unscaled cooldown
 * drop repeated presses, and presses during a view transition are ignored.
 */
using System;
using R3;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class GlobalCancelInputHandler : MonoBehaviour
{
    
    [Inject] public IInput Input;
    [Inject] private CurrentViewController _currentViewController;

    /// <summary>
    /// Compared against unscaled time, so the cooldown still counts down while Time.timeScale is 0.
    /// </summary>
    private const float CANCEL_INPUT_COOLDOWN = 0.1f;
    /// <summary>
    /// Starts at the minimum float so the first press always passes the cooldown check.
    /// </summary>
    private float _lastCancelTime = float.MinValue;
    private bool _isProcessing;

    void Start()
    {
        Input.GetAction<UIAction>(UIAction.Cancel)
            .Pressed()
            .Subscribe(_ => OnCancelPressed())
            .AddTo(this);
    }

    /// <summary>
    /// The method is async void so the input subscription can call it directly. _isProcessing stays
    /// true across the awaited PopView, so presses during the pop are dropped.
    /// </summary>
    private async void OnCancelPressed()
    {
        if (_isProcessing) return;
        if (Time.unscaledTime - _lastCancelTime < CANCEL_INPUT_COOLDOWN) return;
        
        _isProcessing = true;
        // The timestamp is set before the view checks, so a press that is then ignored still
        // starts the cooldown.
        _lastCancelTime = Time.unscaledTime;
        
        try
        {
            var currentViewController = _currentViewController.GetCurrentViewController();
            
            if (currentViewController == null)
                return;

            var currentView = _currentViewController.GetCurrentView();
            // Cancelling while a view is transitioning is ignored rather than queued.
            if (currentView != null && currentView.IsTransitioning)
                return;

            if (currentView != null)
            {
                if (currentView.HasCancelInputOverride())
                {
                    currentView.OnCancelInput();
                    return;
                }
                
                await currentViewController.PopView();
            }
        }
        finally
        {
            // Runs on the early returns and on exceptions too, so handling cannot stay blocked.
            _isProcessing = false;
        }
    }
}
