using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using VContainer;
using UnityEngine;

public class ViewController : MonoBehaviour
{
    [Inject] public List<View> views;
    [Inject] CurrentViewController _currentViewController;
    
    private readonly Stack<View> _viewStack = new();

    public async UniTask PushView(View view)
    {
        await PushView(view, false);
    }
    
    public async UniTask PushViewInstant(View view)
    {
        await PushView(view, true);
    }

    private async UniTask PushView(View view, bool instant)
    {
        if (view.IsTransitioning || _viewStack.Count > 0 && _viewStack.Peek().IsTransitioning)
        {
            _Logger.LogWarning($"ViewController.PushView: View '{view.ViewName}' or the current view is transitioning, ignoring Push request.");
            return;
        }

        if (_viewStack.Count > 0)
            await _viewStack.Peek().Hide();

        _viewStack.Push(view);

        var show = instant ? view.ShowInstant() : view.Show();
        await show;
    }

    public async UniTask PopView()
    {
        if (_viewStack.Count <= 1)
        {
            _Logger.LogWarning("ViewController.PopView: Cannot pop the last view in the stack.");
            return;
        }

        var currentView = _viewStack.Peek();
        
        if (currentView.IsTransitioning)
        {
            _Logger.LogWarning($"ViewController.PopView: View '{currentView.ViewName}' is transitioning, ignoring Pop request.");
            return;
        }
        
        _viewStack.Pop();

        await currentView.Hide();

        if (_viewStack.Count > 0)
            await _viewStack.Peek().Show();
    }

    public async UniTask ReplaceView(View view)
    {
        if (view.IsTransitioning || _viewStack.Count > 0 && _viewStack.Peek().IsTransitioning)
        {
            _Logger.LogWarning($"ViewController.ReplaceView: View '{view.ViewName}' or the current view is transitioning, ignoring Replace request.");
            return;
        }

        if (_viewStack.Count > 0)
        {
            var currentView = _viewStack.Pop();
            await currentView.Hide();
        }

        await view.Show();
        _viewStack.Push(view);
    }

    public async UniTask PushView(string viewName)
    {
        await PushView(viewName, false);
    }
    
    public async UniTask PushViewInstant(string viewName)
    {
        await PushView(viewName, true);
    }

    private async UniTask PushView(string viewName, bool instant)
    {
        var view = views.Find(v => v.ViewName == viewName);
        if (view != null)
        {
            var push = instant ? PushViewInstant(view) : PushView(view);
            await push;
        }
        else
        {
            _Logger.LogError("View not found: " + viewName);
        }
    }

    public async UniTask ReplaceView(string viewName)
    {
        var view = views.Find(v => v.ViewName == viewName);
        if (view != null)
        {
            await ReplaceView(view);
        }
    }

    public async UniTask CloseAllViews()
    {
        while (_viewStack.Count > 0)
        {
            var view = _viewStack.Pop();
            await view.Hide();
        }
    }

    // Utility methods
    public View GetCurrentView()
    {
        return _viewStack.Count > 0 ? _viewStack.Peek() : null;
    }

    public int GetViewStackCount()
    {
        return _viewStack.Count;
    }

    // Non-async versions for easier OnClick configuration
    public void PushViewByName(string viewName)
    {
        PushView(viewName).Forget();
    }
    
    public void PushViewInstantByName(string viewName)
    {
        PushViewInstant(viewName).Forget();
    }
    
    public void ReplaceViewByName(string viewName)
    {
        ReplaceView(viewName).Forget();
    }
    
    public void PopViewFromInspector()
    {
        PopView().Forget();
    }
    
    public void CloseAllViewsFromInspector()
    {
        CloseAllViews().Forget();
    }
}
