/*
 * Asset holding one SceneName, created from the Scene asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DefaultSceneSO", menuName = "ScriptableObjects/Scene/DefaultSceneSO")]
public class DefaultSceneSO : ScriptableObject {
    public SceneName defaultSceneName;
}
