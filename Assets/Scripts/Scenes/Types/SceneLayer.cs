/// <summary>
/// Three scene layers; None is zero, the default for unset values.
/// </summary>
public enum SceneLayer
{
    None   = 0,
    Level  = 1,
    Persistent = 2
}
