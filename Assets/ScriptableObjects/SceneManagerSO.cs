using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScriptableObjects {
    /// <summary>
    /// ScriptableObject that defines default settings and database of all scenes
    /// </summary>
    [CreateAssetMenu(fileName = "SceneDatabase", menuName = "ScriptableObjects/Scene/SceneDatabase")]
    public class SceneManagerSO : ScriptableObject {
        public List<SceneDatabaseEntry> scenes;

        /// <summary>
        /// Default settings to use if no settings are found for a scene
        /// </summary>
        public SceneSettingsSO defaultLevelSettings;
        
        /// <summary>
        /// Gets the level settings for a specific scene
        /// </summary>
        /// <param name="sceneName">The scene to get settings for</param>
        /// <returns>Scene settings if found, otherwise default settings</returns>
        public SceneSettingsSO GetLevelSettings(SceneName sceneName) {
            return scenes.FirstOrDefault(entry => entry.sceneName == sceneName)?.settings ?? defaultLevelSettings;
        }
    }
    
    /// <summary>
    /// Entry in the level database mapping a scene name to its settings
    /// </summary>
    [System.Serializable]
    public class SceneDatabaseEntry {
        public SceneName sceneName;
        public SceneSettingsSO settings;
    }
    
}
