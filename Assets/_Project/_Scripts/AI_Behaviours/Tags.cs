/// <summary>The project's Unity tags, as the conditions pick them in the inspector.</summary>
public enum Tags
{
    Untagged,
    Respawn,
    Finish,
    EditorOnly,
    MainCamera,
    Player,
    GameController
}

public static class TagsExtensions
{
    /// <summary>The tag's string, as GameObject.tag and CompareTag take it.</summary>
    public static string Name(this Tags tag) => tag.ToString();
}
