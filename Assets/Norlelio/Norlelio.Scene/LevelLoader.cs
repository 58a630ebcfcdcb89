#nullable enable

using R3;
using ScriptableObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading;
using static _Logger;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;
using VContainer.Unity;

// ReSharper disable RedundantAssignment

public class LevelLoader {
    [Inject]
    public LevelTransitionsList LevelTransitionsList;

    [Inject]
    public LifetimeScope Parent;

    [Inject]
    public LevelLoaderData LevelLoaderData;

    [Inject]
    public PayloadManager PayloadManager;

    [Inject]
    public SceneManagerSO SceneDatabaseSo;

    [Inject]
    public TimeScale TimeScale;

    [Inject]
    public IInput Input;

    [Inject]
    public SaveSystem SaveSystem;

    public async UniTask LoadLevel(SceneName level, Guid _savePointGuid) {
        PayloadManager.SetPaylaod(new Payload { TeleportToSavePoint = true });

        EntryPoint entryPoint = new EntryPoint();

        await PerformLevelTransitionAsync(level, entryPoint);
    }

    public async UniTask LoadLevel(SceneName fromLevel, string exitPointName) {
        (SceneName? targetLevel, string entryPointName) = LevelTransitionsList.GetSceneTransition(fromLevel.Name(),
            exitPointName);

        EntryPoint entryPoint = new EntryPoint { Name = entryPointName };

        // Value throws InvalidOperationException when no transition matched.
        await PerformLevelTransitionAsync(targetLevel.Value, entryPoint);
    }

    public async UniTask LoadLevel(SceneName sceneName) {
        await PerformLevelTransitionAsync(sceneName, new EntryPoint());
    }


    private async UniTask PerformLevelTransitionAsync(SceneName targetLevel, EntryPoint entryPoint) {
        // A request made during a transition is dropped, not queued.
        if (LevelLoaderData.IsTransitioning.Value) return;

        // Capture the current scene and its input settings BEFORE starting any transition
        SceneName? previousActiveScene = LevelLoaderData.ActiveScene.CurrentValue;
        InputGroupSettings? previousInputSettings = null;

        if (previousActiveScene.HasValue) {
            // Save the current input state before we change anything
            previousInputSettings = Input.GetCurrentSettings();
            Log($"[InputTransition] Saving input state BEFORE transition from '{previousActiveScene.Value}': {previousInputSettings}");
        }

        // Disable input immediately to prevent input interruption
        Input.ApplyCustomSettings(new InputGroupSettings {
            enableGamePlayActions = true,
            enableUIActions = false,
            enableSystemActions = false,
            enableDebugActions = false,
            enableGamePlaySystemActions = false
        });

        LevelLoaderData.IsTransitioning.Value = true;

        var targetSceneSettings = SceneDatabaseSo.GetLevelSettings(targetLevel);

        // A loading scene is shown only when the target's settings enable one.
        SceneName? loadingScene = targetSceneSettings.hasLoadingScene ? targetSceneSettings.LoadingScene : null;

        if (loadingScene.HasValue) {
            // Subscribed before OnNext so the reply cannot be missed. The first null is skipped,
            // and the task completes on the next null published on the subject.
            var task = LevelLoaderData.RequestSceneActivation
                .WhereNull().Skip(1).FirstAsync().AsUniTask();

            LevelLoaderData.RequestSceneActivation.OnNext(targetSceneSettings.LoadingScene);

            // Awaiting the load happens before awaiting the reply, so the loading scene is in
            // memory when its handler answers.
            await LoadSceneAdditiveAsync(loadingScene.Value);

            await task;
        }

        // Unload the loaded scenes of the target's layer
        if (targetSceneSettings.layer != SceneLayer.Persistent && !targetSceneSettings.layer.IsStackable()) {
            var scenesToUnload = GetAllLoadedScenes()
                .Where(sceneName => SceneDatabaseSo.GetLevelSettings(sceneName).layer == targetSceneSettings.layer)
                .ToList();
            foreach (SceneName name in scenesToUnload) {
                await UnloadSceneWithNotificationAsync(name);
            }
        }


        // Lifetime scopes built while the handle below is undisposed receive this EntryPoint. The
        // handle is disposed when the method returns.
        void RegisterEntryPoint(IContainerBuilder b) => b.RegisterInstance(entryPoint);

        // The deepest dependency comes first and the target last. If A depends on B and B depends
        // on C, the list is C, B, A. MainMenu is dropped only as a dependency.
        IEnumerable<SceneName> scenesToLoad = GetDependencyChain(targetLevel)
            .Where(sceneName => sceneName != SceneName.MainMenu)
            .Append(targetLevel)
            .ToList();

        //Scene Loading
        AsyncOperation targetOp = null;
        UniTask<SceneName?> loadingScreenTask = default;

        using var _ = LifetimeScope.Enqueue(RegisterEntryPoint);

        foreach (SceneName sceneName in scenesToLoad) {
            var task = LevelLoaderData.RequestSceneActivation
                .WhereNull().Skip(1).FirstAsync().AsUniTask();

            LevelLoaderData.RequestSceneActivation.OnNext(sceneName);

            //Scene is already loaded
            if (SceneManager.GetSceneByName(sceneName.Name()).isLoaded) {
                // Scenes that are already loaded still get an activation request and a reply, but
                // are not loaded again.
                await task;
                continue;
            }

            var op = SceneManager.LoadSceneAsync(sceneName.Name(), LoadSceneMode.Additive);

            // Ensure the scene is NOT activated when it finishes loading
            if (sceneName == targetLevel) {
                // Activation is held back, so this op's isDone stays false until
                // allowSceneActivation is set below. The target is last, so the loop ends here.
                op.allowSceneActivation = false; // We'll manually activate later
                targetOp = op;
                loadingScreenTask = task;
                continue;
            }

            op.allowSceneActivation = true;

            // Dependencies are handled one at a time. Each has loaded and answered before the next
            // is requested.
            await UniTask.WhenAll(
                task,
                UniTask.WaitUntil(() => op.isDone)
            );
        }

        //Scene Activation
        if (targetOp != null) {
            // Manually activate the scene inside Unity's main thread
            targetOp.allowSceneActivation = true;
            await UniTask.WhenAll(loadingScreenTask, UniTask.WaitUntil(() => targetOp.isDone));
        }

        // The pre-transition scene and input are passed on, because the current input now holds
        // the transition settings.
        ActivateScene(targetLevel, previousActiveScene, previousInputSettings);

        if (loadingScene != null) {
            var task = LevelLoaderData.RequestSceneDeactivation.WhereNull().Skip(1).FirstAsync().AsUniTask();

            // Only deactivation is requested. The loading scene is not unloaded here.
            LevelLoaderData.RequestSceneDeactivation.OnNext(loadingScene);
            await task;
        }

        // Reset only when the method reaches this line.
        LevelLoaderData.IsTransitioning.Value = false;
    }

    public async UniTask PopScene(SceneName sceneName) {
        if (LevelLoaderData.IsTransitioning.Value) {
            LogError("Already transitioning");
            return;
        }

        LevelLoaderData.IsTransitioning.Value = true;

        Log($"[PopScene] Popping scene: {sceneName}");

        // Log current scene history before popping
        Log($"[SceneHistory] Current history: {string.Join(" -> ", sceneActivationHistory)}");

        // Find the scene that was active before the scene being popped
        SceneName? previousScene = null;

        // Look through the activation history from most recent to oldest
        for (int i = sceneActivationHistory.Count - 1; i >= 0; i--) {
            SceneName candidate = sceneActivationHistory[i];
            // Skip the scene being popped and make sure the candidate is still loaded
            if (candidate != sceneName && candidate.IsLoaded()) {
                previousScene = candidate;
                Log($"[PopScene] Found previous scene in history: {previousScene.Value}");
                break;
            }
        }

        // If we couldn't find a previous scene in history, fall back to loaded scenes logic
        if (previousScene == null) {
            Log("[PopScene] No previously active scene found in history, falling back to loaded scenes");
            var loadedScenes = GetAllLoadedScenes().ToList();
            Log($"[PopScene] All loaded scenes: {string.Join(", ", loadedScenes)}");
            // Falls back to the last loaded scene in SceneManager order, other than the popped
            // one.
            previousScene = loadedScenes
                .Where(name => name != sceneName)
                .Select(name => (SceneName?)name)
                .LastOrDefault();
        }

        if (!previousScene.HasValue) {
            LogError($"[PopScene] Cannot find a scene to return to after popping {sceneName}");
            // Reset here as well, or every later transition would be refused.
            LevelLoaderData.IsTransitioning.Value = false;
            return;
        }

        Log($"[PopScene] Returning to scene: {previousScene.Value}");

        // Remove the popped scene from history since we're no longer going to it
        sceneActivationHistory.Remove(sceneName);
        Log($"[SceneHistory] Removed '{sceneName}' from history. Updated history: {string.Join(" -> ", sceneActivationHistory)}");

        // Clean up any saved input settings for the scene being popped before unloading
        // This prevents input left in a bad state if the scene that restores it is unloaded too
        if (savedInputSettings.Remove(sceneName)) {
            Log($"[PopScene] Removed '{sceneName}' from savedInputSettings before unloading");
        }

        await UnloadSceneWithNotificationAsync(sceneName);

        // Restore input state for the return scene and activate it
        // Input will be restored by ActivateScene from savedInputSettings
        ActivateScene(previousScene.Value);

        LevelLoaderData.IsTransitioning.Value = false;
    }

    // The counterpart of PopScene: loads a scene over the active one, activates it and records it in the history.
    public async UniTask PushScene(SceneName sceneName) {
        // An already loaded scene is ignored. Unlike level transitions, no loading scene is used
        // and no layer is unloaded.
        if (LevelLoaderData.IsTransitioning.Value || sceneName.IsLoaded()) return;

        LevelLoaderData.IsTransitioning.Value = true;

        var task = LevelLoaderData.RequestSceneActivation.WhereNull().Skip(1).FirstAsync().AsUniTask();
        LevelLoaderData.RequestSceneActivation.OnNext(sceneName);
        var op = SceneManager.LoadSceneAsync(sceneName.Name(), LoadSceneMode.Additive);
        await UniTask.WhenAll(task, UniTask.WaitUntil(() => op.isDone));

        ActivateScene(sceneName);

        LevelLoaderData.IsTransitioning.Value = false;
    }

    private async UniTask LoadSceneAdditiveAsync(SceneName scene)
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(scene.Name(), LoadSceneMode.Additive);

        // Make sure Unity activates it in the next frame’s update
        op.allowSceneActivation = true;

        await op; // Unity waits until the scene is fully loaded
    }
    
    private void DisableMainCamera() {
        UnityEngine.Camera mainCam = UnityEngine.Camera.main;

        if (mainCam) {
            mainCam.enabled = false;
        }
    }

    /// <summary>
    /// Only the first dependency of each scene is followed. The chain ends at the first scene with
    /// none.
    /// </summary>
    private IEnumerable<SceneName> GetDependencyChain(SceneName root) {
        var chain = new List<SceneName>();
        while (true) {
            var deps = SceneDatabaseSo.GetLevelSettings(root).dependencies;
            if (deps == null || deps.Count == 0) 
                break;
        
            root = deps.First();
            chain.Add(root);
        }

        chain.Reverse();
        return chain;
    }

    public async UniTask GoToMainMenu() {
        if (LevelLoaderData.IsTransitioning.Value) {
            return;
        }

        await LoadLevel(SceneName.MainMenu);
    }

    /// <summary>
    /// Every loaded scene's name must be a SceneName member, or Enum.Parse throws.
    /// </summary>
    private static IEnumerable<SceneName> GetAllLoadedScenes() {
        return Enumerable.Range(0, SceneManager.sceneCount)
            .Select(SceneManager.GetSceneAt)
            .Select(scene => Enum.Parse<SceneName>(scene.name));
    }

    /// <summary>
    /// Written when a scene is left, consumed when it is activated again, and dropped when it is
    /// popped or unloaded.
    /// </summary>
    private readonly Dictionary<SceneName, InputGroupSettings> savedInputSettings = new Dictionary<SceneName, InputGroupSettings>();

    // Keep track of scene activation order: latest scene is last
    private readonly List<SceneName> sceneActivationHistory = new List<SceneName>();

    private void ActivateScene(SceneName sceneName, SceneName? previousActiveScene = null,
        InputGroupSettings? previousInputSettings = null) {
        if (!sceneName.IsLoaded()) {
            LogError($"Cannot activate scene {sceneName.Name()} - it is not loaded");
            return;
        }

        // Use the provided previous scene info, or fall back to current active scene
        if (previousActiveScene == null) {
            previousActiveScene = LevelLoaderData.ActiveScene.CurrentValue;
        }

        // Save the CURRENT input state of the scene we're leaving (before we change it)
        if (previousActiveScene.HasValue && previousActiveScene.Value != sceneName &&
            previousActiveScene.Value.IsLoaded()) {
            // Use the provided previous input settings, or capture current state if not provided
            var inputStateToSave = previousInputSettings ?? Input.GetCurrentSettings();
            Log(
                $"[InputSave] Saving input state of previous scene '{previousActiveScene.Value}': {inputStateToSave}");
            savedInputSettings[previousActiveScene.Value] = inputStateToSave;
        }

        var sceneSettings = SceneDatabaseSo.GetLevelSettings(sceneName);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName.Name()));

        // A time scale of 0 pauses. Any other value unpauses first, then sets the scale.
        if (sceneSettings.timeScale == 0f) {
            TimeScale.Pause();
        }
        else {
            TimeScale.Unpause();
            TimeScale.timeScale.Value = sceneSettings.timeScale;
        }

        // Check if we have saved input settings for this scene (restoration)
        if (savedInputSettings.TryGetValue(sceneName, out var savedSettings)) {
            Log(
                $"[InputRestore] Scene '{sceneName}' WAS ACTIVE BEFORE.");
            Log(
                $"[InputRestore] Restoring saved settings: {savedSettings}");
            Input.ApplyCustomSettings(savedSettings);
            Log($"[InputRestore] After restore: {Input.GetInputGroupsStatus()}");
            // Removed after the restore, so each saved state is applied once.
            savedInputSettings.Remove(sceneName);
        }
        else {
            // No saved settings, apply the scene's default settings (first activation)
            Log(
                $"[InputApply] Scene '{sceneName}' is FIRST TIME ACTIVE. Applying scene settings: {sceneSettings.GetInputSettings()}");
            Input.ApplyCustomSettings(sceneSettings.GetInputSettings());
            Log($"[InputApply] After applying scene settings: {Input.GetInputGroupsStatus()}");
        }

        // Track activation order: add at end.
        sceneActivationHistory.Remove(sceneName);
        sceneActivationHistory.Add(sceneName);
        Log(
            $"[SceneHistory] Added '{sceneName}' to history. Current history: {string.Join(" -> ", sceneActivationHistory)}");

        // Published last, after the active scene, time scale and input are already set.
        LevelLoaderData.ActiveScene.OnNext(sceneName);
    }

    private async UniTask UnloadSceneWithNotificationAsync(SceneName sceneName) {
        if (!sceneName.IsLoaded()) {
            LogError($"Cannot unload scene {sceneName.Name()} - it is not loaded");
            return;
        }

        Log($"Requesting unload for scene {sceneName.Name()}");

        var task = LevelLoaderData.RequestSceneDeactivation.WhereNull().Skip(1).FirstAsync().AsUniTask();

        LevelLoaderData.RequestSceneDeactivation.OnNext(sceneName);
        await task;

        // Clean up any remaining saved input settings (in case scene was never active)
        if (savedInputSettings.Remove(sceneName)) {
            Log($"[InputCleanup] Removed saved input settings for scene '{sceneName}'");
        }

        Log($"Unloading scene {sceneName.Name()}");

        // A keepLoaded scene is deactivated and its saved input cleared, but it stays loaded, so
        // IsLoaded remains true.
        if (!SceneDatabaseSo.GetLevelSettings(sceneName).keepLoaded)
            await SceneManager.UnloadSceneAsync(sceneName.Name());
    }
}
