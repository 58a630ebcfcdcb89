// The assets MasterSceneLifetimeScope holds, made in code in their plainest working form (as the project's asset files would be).
using System.Collections.Generic;
using Lofelt.NiceVibrations;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.Audio;

public class HostAssets
{
    public InputKeyboardMapper KeyboardMapper;
    public InputJoystickMapper JoystickMapper;
    public LevelTransitionsList LevelTransitions;
    public MapMaskRenderTexturesScriptableObject MapMaskRenderTextures;
    public GamepadRumblesSO GamepadRumbles;
    public InputSpriteDatabaseSO InputSprites;
    public AudioMixer AudioMixer;
    public DefaultSceneSO DefaultScene;
    public SaveDataSettingsSO SaveDataSettings;
    public SceneManagerSO SceneDatabase;
    public MiniMapLocatorSO MiniMapLocator;
    public LocalizationsSO Localizations;

    public static HostAssets Create()
    {
        var a = new HostAssets
        {
            KeyboardMapper = Asset<InputKeyboardMapper>(),
            JoystickMapper = Asset<InputJoystickMapper>(),
            LevelTransitions = Asset<LevelTransitionsList>(),
            MapMaskRenderTextures = Asset<MapMaskRenderTexturesScriptableObject>(),
            GamepadRumbles = Asset<GamepadRumblesSO>(),
            InputSprites = Asset<InputSpriteDatabaseSO>(),
            AudioMixer = new AudioMixer { name = "AudioMixer" },
            DefaultScene = Asset<DefaultSceneSO>(),
            SaveDataSettings = Asset<SaveDataSettingsSO>(),
            SceneDatabase = Asset<SceneManagerSO>(),
            MiniMapLocator = Asset<MiniMapLocatorSO>(),
            Localizations = Asset<LocalizationsSO>(),
        };
        DefaultBindings.Apply(a.KeyboardMapper, a.JoystickMapper);
        a.LevelTransitions.transitions = new List<LevelTransition> { new LevelTransition { sceneA = SceneName._2, pointA = "East", sceneB = SceneName.COLOSSEUM, pointB = "West" } };
        a.MapMaskRenderTextures.renderTextures = new[] { new RenderTexture(256, 256, 0) };
        FillHapticClips(a.GamepadRumbles);
        a.DefaultScene.defaultSceneName = SceneName.MainMenu;

        // Scene settings: the master scene stays, a menu, the loading screen, and levels (the default) with the loading screen.
        a.SceneDatabase.defaultLevelSettings = Settings("LevelSettings", SceneLayer.Level, InputMode.Gameplay, SceneName.DefaultLevelLoadingScene);
        // The demo levels (new game) take the gameplay and the UI actions, so that ToggleMenu opens the game menu.
        var demoLevel = Settings("DemoLevelSettings", SceneLayer.Level, InputMode.Custom, SceneName.DefaultLevelLoadingScene);
        demoLevel.inputSettings = new InputGroupSettings { enableGamePlayActions = true, enableUIActions = true, enableSystemActions = true, enableDebugActions = true };
        // A demo level loads under the main character's scene (a level-layer scene: it goes with the level), which loads under the gameplay scene.
        var mainCharacter = Settings("MainCharacterSceneSettings", SceneLayer.Level, InputMode.None);
        mainCharacter.dependencies = new List<SceneName> { SceneName.GamePlayScene };
        // The HUD (a level-layer scene too) loads between them: level → HUDScene → MainCharacterScene → GamePlayScene.
        var hud = Settings("HUDSceneSettings", SceneLayer.Level, InputMode.None);
        hud.dependencies = new List<SceneName> { SceneName.MainCharacterScene };
        demoLevel.dependencies = new List<SceneName> { SceneName.HUDScene };
        a.SceneDatabase.scenes = new List<SceneDatabaseEntry>
        {
            Entry(SceneName.MasterScene, Settings("MasterSceneSettings", SceneLayer.Persistent, InputMode.None)),
            Entry(SceneName.MainMenu, Settings("MainMenuSettings", SceneLayer.Level, InputMode.Menu)),
            Entry(SceneName.DefaultLevelLoadingScene, Settings("LoadingSettings", SceneLayer.None, InputMode.None)),
            Entry(SceneName.BlackScene, Settings("BlackSceneSettings", SceneLayer.None, InputMode.None)),
            Entry(SceneName.GameUIScene, Settings("GameUISettings", SceneLayer.Level, InputMode.Pause, timeScale: 0f)),
            Entry(SceneName.GamePlayScene, Settings("GamePlaySceneSettings", SceneLayer.None, InputMode.None)),
            Entry(SceneName.MainCharacterScene, mainCharacter),
            Entry(SceneName.HUDScene, hud),
            Entry(SceneName._2, demoLevel),
            Entry(SceneName.COLOSSEUM, demoLevel),
            Entry(SceneName.MapScene, Settings("MapSettings", SceneLayer.Level, InputMode.Menu, timeScale: 0f)),
        };
        FillMiniMapLocator(a.MiniMapLocator);
        return a;
    }

    static T Asset<T>() where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = typeof(T).Name;
        return asset;
    }

    static SceneSettingsSO Settings(string name, SceneLayer layer, InputMode inputMode, SceneName? loadingScene = null, float timeScale = 1f)
    {
        var s = Asset<SceneSettingsSO>();
        s.name = name;
        s.layer = layer;
        s.inputMode = inputMode;
        s.hasLoadingScene = loadingScene.HasValue;
        if (loadingScene.HasValue) s.LoadingScene = loadingScene.Value;
        s.timeScale = timeScale;
        return s;
    }

    static SceneDatabaseEntry Entry(SceneName scene, SceneSettingsSO settings) => new SceneDatabaseEntry { sceneName = scene, settings = settings };

    // The map's icon prefabs (a text icon for LevelText; the others an icon whose tooltip shows while it is snapped) and the demo
    // levels' places on the 4096-pixel map image: each level's world square (-50, 50)..(50, -50) on a 1000-pixel square.
    static void FillMiniMapLocator(MiniMapLocatorSO locator)
    {
        locator.MapIconPrefabs = new List<MiniMapLocatorSO.MapIconPrefabsSO>();
        foreach (MapIconType type in System.Enum.GetValues(typeof(MapIconType)))
        {
            var prefab = GameObject.CreatePrefab(type + "Icon", typeof(RectTransform));
            if (type == MapIconType.LevelText)
                prefab.AddComponent<MapIconText>().localizedText = prefab.AddComponent<LocalizedTMP>();
            else
            {
                prefab.AddComponent<MapIcon>();
                var tooltip = GameObject.CreatePrefab("Tooltip", typeof(RectTransform));
                tooltip.transform.SetParent(prefab.transform);
                HostScenes.Set(prefab.AddComponent<UITooltip>(), "tooltipObject", tooltip);
            }
            locator.MapIconPrefabs.Add(new MiniMapLocatorSO.MapIconPrefabsSO { Type = type, Prefab = prefab });
        }
        foreach (var (scene, x) in new[] { (SceneName._2, 1000f), (SceneName.COLOSSEUM, 2200f) })
            locator.LevelLocators.Add(new MiniMapLocatorSO.LevelLocator
            {
                SceneName = scene.ToString(), topLeftPixelCoordinate = new Vector2(x, 1500), bottomRightPixelCoordinate = new Vector2(x + 1000, 2500),
                topLeftWorldCoordinate = new Vector2(-50, 50), bottomRightWorldCoordinate = new Vector2(50, -50),
            });
    }

    // Each catalogue field gets a clip of its own name: a short rumble on both motors.
    static void FillHapticClips(GamepadRumblesSO rumbles)
    {
        foreach (var group in typeof(GamepadRumblesSO).GetFields())
        {
            var catalogue = group.GetValue(rumbles);
            if (catalogue == null) continue;
            foreach (var field in catalogue.GetType().GetFields())
            {
                var clip = Asset<HapticClip>();
                clip.name = field.Name;
                clip.gamepadRumble = new GamepadRumble
                {
                    durationsMs = new[] { 100 },
                    lowFrequencyMotorSpeeds = new[] { 0.5f },
                    highFrequencyMotorSpeeds = new[] { 0.5f },
                };
                field.SetValue(catalogue, clip);
            }
        }
    }
}
