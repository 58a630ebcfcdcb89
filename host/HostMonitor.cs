// What the player would see, as log lines (nothing is drawn): at the end of each frame the host logs what changed among the
// loaded scenes, the current view, the selected UI object with its texts, the characters' health and the pad rumbles played.
using System.Linq;
using Lofelt.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using VContainer;
using VContainer.Unity;

public static class HostMonitor
{
    static string _scenes = "", _view = "", _selected = "", _health = "";
    static int _rumbles;

    public static void Attach()
    {
        _scenes = _view = _selected = _health = "";
        _rumbles = 0;
        EngineLoop.EndOfFrame -= Report;
        EngineLoop.EndOfFrame += Report;
    }

    static void Report()
    {
        var scenes = string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Where(s => s.isLoaded).Select(s => s.name));
        Changed(ref _scenes, scenes, "scenes");

        var master = LifetimeScope.Find<MasterSceneLifetimeScope>();
        var current = master != null && master.Container != null && master.Container.TryResolve<CurrentViewController>(out var c) ? c.GetCurrentView() : null;
        Changed(ref _view, current != null ? current.ViewName : "", "view");

        var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        var texts = selected != null ? string.Join(" | ", selected.GetComponentsInChildren<TMP_Text>().Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text)) : "";
        Changed(ref _selected, selected != null ? selected.name + (texts != "" ? $" ({texts})" : "") : "", "selected");

        var health = string.Join(", ", Object.FindObjectsOfType<PlayableCharacterController>().Select(c => $"{c.transform.root.name} {c.healthComponent.currentHealth.Value}"));
        Changed(ref _health, health, "health");

        for (; _rumbles < GamepadRumbler.Played.Count; _rumbles++)
            Debug.Log($"[host] pad rumble: {GamepadRumbler.Played[_rumbles].durationsMs.Sum()} ms");
    }

    static void Changed(ref string last, string now, string what)
    {
        if (now == last) return;
        last = now;
        Debug.Log($"[host] {what}: {(now == "" ? "-" : now)}");
    }
}
