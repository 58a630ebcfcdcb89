using System.Collections.Generic;
using R3;
using UnityEngine;

/// <summary>
/// ScriptableObject containing settings and configuration for individual scenes
/// </summary>
[CreateAssetMenu(fileName = "SceneSettingsSO", menuName = "ScriptableObjects/Scene/SceneSettingsSO")]
public class SceneSettingsSO : ScriptableObject {
    [Header("Scene Dependencies")]
    /// <summary>
    /// List of scenes that should be loaded whenever this scene is loaded
    /// </summary>
    public List<SceneName> dependencies;
    
    /// <summary>
    /// Which layer this scene should be loaded into
    /// </summary>
    public SceneLayer layer;

    /// <summary>
    /// Whether this scene should have a loading screen shown during transitions
    /// </summary>
    public bool hasLoadingScene;
    
    /// <summary>
    /// The scene to use as the loading screen if hasLoadingScene is true
    /// </summary>
    public SceneName LoadingScene;

    /// <summary>
    /// Whether this scene should apply camera color settings
    /// </summary>
    public bool applyCameraColor;
        
    /// <summary>
    /// A serialized reactive property, so Inspector or code edits notify subscribers.
    /// </summary>
    public SerializableReactiveProperty<Color> cameraColor;
    
    /// <summary>
    /// Whether this scene should stay loaded when deactivated (for reuse)
    /// </summary>
    [Tooltip("Whether this scene should stay loaded when deactivated (for reuse)")]
    public bool keepLoaded;

    [Header("Input Configuration")]
    /// <summary>
    /// The input mode this scene requires (Gameplay, Menu, etc.)
    /// </summary>
    public InputMode inputMode;
    
    /// <summary>
    /// Custom input settings if inputMode is set to Custom
    /// </summary>
    public InputGroupSettings inputSettings;
    
    /// <summary>
    /// Gets the input settings either from a predefined input mode or custom settings
    /// </summary>
    /// <returns>Input group settings</returns>
    public InputGroupSettings GetInputSettings() {
        // Custom returns the asset's own inputSettings object, so changing it changes the asset.
        // Other modes read the enum attribute and can return null.
        return inputMode == InputMode.Custom ? inputSettings : inputMode.InputGroupSettings();
    }
    
    [Header("Scene Behavior")]
    /// <summary>
    /// The time scale to set when this scene is activated (0 = paused, 1 = normal)
    /// </summary>
    [Tooltip("What timescale this scene should set when activated (0 = pause, 1 = normal)")]
    public float timeScale = 1f;
}
