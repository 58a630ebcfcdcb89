using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using VContainer;

/// <summary>A level scene's manager: activated, its level is the current one; once its objects are awake the player stands at the
/// saved point (continuing a save) or at the entry point the transition named.</summary>
public class LevelSceneManager : SceneManagerBase
{
    [Inject] public CurrentLevel CurrentLevel;
    [Inject] public GlobalEvents GlobalEvents;
    [Inject] public PayloadManager PayloadManager;
    [Inject] public SavePointManager SavePointManager;
    [Inject] public EntryPoint EntryPoint;
    [Inject] public IEnumerable<EntryExitPoint> EntryExitPoints;

    protected override UniTask HandleActivate()
    {
        // Set before LevelLoaded fires, so listeners read the new level.
        CurrentLevel.Value = SceneName;
        GlobalEvents.LevelLoaded.OnNext(Unit.Default);
        return base.HandleActivate();
    }

    private void Start()
    {
        // An object tagged "Player" must exist when this starts. Without one, FindWithTag returns
        // null and .transform throws.
        var player = GameObject.FindWithTag("Player").transform;
        // A save-point teleport takes precedence. When no entry point matches the name, the player
        // stays where the scene placed it.
        if (!SavePointManager.TeleportToSavePoint(player))
        {
            var entry = EntryExitPoints.FirstOrDefault(p => p.entryExitPointName == EntryPoint.Name);
            if (entry != null) player.position = entry.entryPoint.transform.position;
        }
        PayloadManager.SetPaylaod(null);
    }
}
