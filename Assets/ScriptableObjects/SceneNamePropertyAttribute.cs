/*
 * Unity PropertyAttribute carrying a single SceneName value.
 */
using UnityEngine;

public class SceneNamePropertyAttribute : PropertyAttribute {
    public SceneName SceneName;
}
