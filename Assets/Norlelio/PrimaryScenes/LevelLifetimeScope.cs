/*
 * Builds the dependency container for one level scene. Objects assigned in the inspector are
 * registered as instances, component lists are gathered from child hierarchies, and several plain
 * classes are registered for the container to construct. After the build, a callback injects
 * dependencies into each MonoBehaviour listed in toBeInjected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using R3;
using R3.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using VContainer;
using VContainer.Unity;

public class LevelLifetimeScope : SceneLifetimeScope
{
    [Header("Auto Inject References")]
    [SerializeField] GameObject levelManagerTransform;
    [SerializeField] GameObject prefabsTransform;
    [SerializeField] GameObject camerasTransform;
    [SerializeField] GameObject entryExitPointsTransform;
    [SerializeField] GameObject playableDirectorTransform;

    [Header("Registered References")]
    [SerializeField] Transform mainCharacterCamerasTransform;
    [SerializeField] CameraZoneManager cameraZoneManager;
    [SerializeField] HintManager hintManager;
    [SerializeField] Transform lightZonesTransform;
    [SerializeField] LightsManager lightsManager;
    [SerializeField] CutSceneManager cutSceneManager;
    [SerializeField] SkipCutSceneButton skipCutSceneButton;
    [SerializeField] DistortionUI distortionUI;
    [SerializeField] MapMaskUpdater mapMaskUpdater;
    [SerializeField] CombatDirector combatDirector;
    [FormerlySerializedAs("state")] [SerializeField] RuneQuest_References references;

    [SerializeField]
    public List<MonoBehaviour> toBeInjected;

    protected override void Config(IContainerBuilder builder)
    {
        builder.RegisterInstance(combatDirector).As<CombatDirector>();
        builder.RegisterInstance(references).As<RuneQuest_References>();
        builder.RegisterInstance(skipCutSceneButton);
        // Each list is gathered once, while the container is configured, so cameras or zones added
        // to these hierarchies later are not in it; GetComponentsInChildren also skips inactive
        // children by default.
        builder.RegisterInstance(new MainCharacterCameras
        {
            cameras = mainCharacterCamerasTransform.GetComponentsInChildren<CinemachineVirtualCamera>().ToList(),
        });
        builder.RegisterInstance(playableDirectorTransform.GetComponentsInChildren<PlayableDirector>().ToList());
        // Zones flagged excludeFromCameraZoneManager are dropped, so a consumer of
        // List<CameraZone> only sees the rest.
        builder.RegisterInstance(camerasTransform.GetComponentsInChildren<CameraZone>().ToList().Where(z => !z.excludeFromCameraZoneManager).ToList());
        
        var exitEntryPoints = entryExitPointsTransform.GetComponentsInChildren<EntryExitPoint>().ToList();
        // Registered only as IEnumerable<EntryExitPoint>, so consumers must request that type
        // rather than a List.
        builder.RegisterInstance(exitEntryPoints).As<IEnumerable<EntryExitPoint>>();
        builder.RegisterInstance(lightsManager).As<LightsManager>();
        builder.RegisterInstance(cameraZoneManager);
        builder.RegisterInstance(hintManager).As<HintManager>();

        builder.RegisterInstance(lightZonesTransform.GetComponentsInChildren<LightZone>().ToList()).As<List<LightZone>>();
        builder.RegisterInstance(cutSceneManager).As<CutSceneManager>();
        builder.RegisterInstance(distortionUI).As<DistortionUI>();
        builder.RegisterInstance(mapMaskUpdater).As<MapMaskUpdater>();
        
        // Mapping to IStartable, ITickable and IDisposable makes VContainer call Start, Tick and
        // Dispose on these objects as entry points.
        builder.Register<CinemachineBrainWrapper>(Lifetime.Scoped).As<CinemachineBrainWrapper, IStartable, ITickable, IDisposable>();
        builder.Register<CheckPointManager>(Lifetime.Singleton).As<CheckPointManager>();
        builder.Register<SavePointManager>(Lifetime.Singleton).As<SavePointManager>();
        builder.Register<LightZones>(Lifetime.Singleton).As<LightZones, IStartable, IDisposable>();
        
        builder.Register<Registry<OWPComponent>>(Lifetime.Singleton).As<Registry<OWPComponent>>();
        builder.Register<Registry<DimensionTag>>(Lifetime.Singleton).As<Registry<DimensionTag>>();
        // Exposed only through ILevelTimeTracker and the entry-point interfaces, so the concrete
        // LevelTimeTracker type is not resolvable.
        builder.Register<LevelTimeTracker>(Lifetime.Singleton).As<ILevelTimeTracker, IStartable, ITickable, IDisposable>();
        
        // The callback runs after the container is built, so every registration above is
        // resolvable when the listed components are injected.
        builder.RegisterBuildCallback(InjectAllGameObjectsInScene);
    }

    void InjectAllGameObjectsInScene(IObjectResolver resolver)
    {
        // Components are injected in list order.
        foreach (var comp in toBeInjected)
            resolver.Inject(comp);
    }
}
