using System.Collections.Generic;
using UnityEngine;

    /// <summary>
    /// Manages multiple ViewControllers and tracks which one is currently active.
    /// Provides access to the current ViewController and its current View.
    /// </summary>
    public class CurrentViewController
    {
        /// <summary>
        /// Registration order decides precedence, because later entries win in
        /// GetCurrentViewController.
        /// </summary>
        private readonly List<ViewController> _viewControllers = new List<ViewController>();
        

        /// <summary>
        /// Registers a ViewController with the manager.
        /// </summary>
        public void RegisterViewController(ViewController viewController)
        {
            // Null and duplicate entries are ignored, so re-registering never moves a controller
            // to the end.
            if (viewController != null && !_viewControllers.Contains(viewController))
            {
                _viewControllers.Add(viewController);
                _Logger.Log($"ViewController registered. Total active: {_viewControllers.Count}");
            }
        }

        /// <summary>
        /// Unregisters a ViewController from the manager.
        /// </summary>
        public void UnregisterViewController(ViewController viewController)
        {
            if (viewController != null && _viewControllers.Contains(viewController))
            {
                _viewControllers.Remove(viewController);
                _Logger.Log($"ViewController unregistered. Total active: {_viewControllers.Count}");
            }
        }

        /// <summary>
        /// Gets the currently active ViewController (the last one that's active in the Canvas).
        /// Returns null if no ViewController is currently active.
        /// </summary>
        public ViewController GetCurrentViewController()
        {
            // Find the last active ViewController in the list
            // This assumes that when a new Canvas opens, it becomes the last one
            for (int i = _viewControllers.Count - 1; i >= 0; i--)
            {
                // Unity's equality treats destroyed controllers as null, so they are skipped but
                // stay in the list.
                if (_viewControllers[i] != null && _viewControllers[i].gameObject.activeInHierarchy)
                {
                    return _viewControllers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the current View from the currently active ViewController.
        /// Returns null if no ViewController or no View is active.
        /// </summary>
        public View GetCurrentView()
        {
            var currentViewController = GetCurrentViewController();
            // GetCurrentViewController returns a live controller or plain null, so ?. is enough.
            return currentViewController?.GetCurrentView();
        }

        /// <summary>
        /// Gets all registered ViewControllers (including inactive ones).
        /// </summary>
        public List<ViewController> GetAllViewControllers()
        {
            // Returns a copy, so callers cannot change the registry.
            return new List<ViewController>(_viewControllers);
        }

        /// <summary>
        /// Gets the number of registered ViewControllers.
        /// </summary>
        public int GetActiveViewControllerCount()
        {
            // Counts every registered controller, inactive ones included.
            return _viewControllers.Count;
        }
    }
