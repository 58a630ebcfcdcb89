/// <summary>
/// Reports every layer except Level as stackable, so None counts too.
/// </summary>
public static class SceneLayerExtensions
{
    public static bool IsStackable( this SceneLayer sceneLayer )
    {
        return sceneLayer != SceneLayer.Level;
    }
}
