/*
 * Sorts SceneName values into levels and system scenes by their order relative to MasterScene, and
 * checks Unity's SceneManager state by the enum member's name.
 */
using UnityEngine.SceneManagement;

public static class ScenesExtensions
{
    public static bool IsLevel( this SceneName sceneName )
    {
        return sceneName < SceneName.MasterScene;
    }

    public static bool IsSystem( this SceneName sceneName )
    {
        return sceneName >= SceneName.MasterScene;
    }

    public static string Name( this SceneName sceneName )
    {
        return sceneName.ToString();
    }

    public static bool IsLoaded( this SceneName sceneName )
    {
        // The lookup uses the enum member's text, so it must match the scene's name in Unity.
        return SceneManager.GetSceneByName( sceneName.Name() ).isLoaded;
    }

    public static bool IsUnityActive( this SceneName sceneName )
    {
        return SceneManager.GetActiveScene().name == sceneName.Name();
    }
}
