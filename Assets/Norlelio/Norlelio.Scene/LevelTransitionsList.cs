using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The links between the levels' entry/exit points: leaving scene A through point a arrives in scene B at point b, and back.
/// </summary>
[CreateAssetMenu(fileName = "LevelTransitionsList", menuName = "ScriptableObjects/Scene/LevelTransitionsList")]
public class LevelTransitionsList : ScriptableObject {
    public List<LevelTransition> transitions;

    /// <summary>
    /// Each entry links both ways, so one entry serves A→B and B→A. The first matching entry wins.
    /// Returns (null, null) when no entry names this scene and point.
    /// </summary>
    public (SceneName?, string) GetSceneTransition(string fromScene, string exitPointName) {
        foreach (var t in transitions) {
            if (t.sceneA.Name() == fromScene && t.pointA == exitPointName) return (t.sceneB, t.pointB);
            if (t.sceneB.Name() == fromScene && t.pointB == exitPointName) return (t.sceneA, t.pointA);
        }
        return (null, null);
    }
}

[Serializable]
public class LevelTransition {
    public SceneName sceneA;
    public string pointA;
    public SceneName sceneB;
    public string pointB;
}
