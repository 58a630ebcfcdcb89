using UnityEngine;

// The level's parts that LevelLifetimeScope registers, in the form its registration needs; their own jobs come with the combat
// (CombatDirector), map (MapMaskUpdater) and quest issues.

/// <summary>Hands out the attack tokens, so that only so many enemies attack at once.</summary>
public class CombatDirector : MonoBehaviour
{
    /// <summary>
    /// A limit of 0 makes every non-forced acquire fail.
    /// </summary>
    [SerializeField] private int maxAttackTokens = 1;
    [SerializeField] private int maxAttackRangeTokens = 1;

    /// <summary>
    /// Sets hold each character at most once: acquiring again takes no second token, and releasing
    /// a non-holder does nothing.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<PlayableCharacterController> attackTokens = new();
    private readonly System.Collections.Generic.HashSet<PlayableCharacterController> attackRangeTokens = new();

    public bool HasAttackToken(PlayableCharacterController character) => attackTokens.Contains(character);

    /// <summary>Gives the character an attack token while fewer than the limit are out (true when it holds one).</summary>
    public bool AcquireAttackToken(PlayableCharacterController character) => Acquire(attackTokens, maxAttackTokens, character);

    public bool AcquireAttackRangeToken(PlayableCharacterController character) => Acquire(attackRangeTokens, maxAttackRangeTokens, character);

    /// <summary>Gives the character an attack token whatever the limit (a state's exit asks for it).</summary>
    public void ForceAcquireAttackToken(PlayableCharacterController character) => attackTokens.Add(character);

    /// <summary>
    /// The forced variants ignore the limit, so Count can exceed max. Later Acquire calls then fail
    /// until enough tokens are released.
    /// </summary>
    public void ForceAcquireAttackRangeToken(PlayableCharacterController character) => attackRangeTokens.Add(character);

    public void ReleaseAttackToken(PlayableCharacterController character) => attackTokens.Remove(character);

    public void ReleaseAttackRangeToken(PlayableCharacterController character) => attackRangeTokens.Remove(character);

    /// <summary>
    /// A current holder gets true without counting again. With max 1 and A holding, B gets false
    /// and A gets true.
    /// </summary>
    private static bool Acquire(System.Collections.Generic.HashSet<PlayableCharacterController> tokens, int max, PlayableCharacterController character)
    {
        if (!tokens.Contains(character) && tokens.Count < max) tokens.Add(character);
        return tokens.Contains(character);
    }
}

/// <summary>Paints the level's revealed areas into the map mask; places a level's world points on the map.</summary>
public class MapMaskUpdater : MonoBehaviour
{
    /// <summary>The map position of a world point of the locator's level, in the map image's space (its centre at 0, y up): the point
    /// lies between the level's pixel corners (y down from the image's top) as it lies between its world corners. Null when the
    /// world corners span no area.</summary>
    public static Vector3? WorldPositonToMapPosition(Vector3 world, MiniMapLocatorSO.LevelLocator locator, MiniMapLocatorSO miniMapLocatorSO)
    {
        // Example: world corners (0,10) and (100,-10), pixel corners (1000,1000) and (2000,1400),
        // texture 4096². World (50,0) gives t (0.5,0.5), pixel (1500,1200), and map (-548,848).
        var worldSize = locator.bottomRightWorldCoordinate - locator.topLeftWorldCoordinate;
        // A zero span would divide by zero. Negative spans are fine, since world y runs up and
        // pixel y down.
        if (worldSize.x == 0f || worldSize.y == 0f) return null;
        var t = new Vector2((world.x - locator.topLeftWorldCoordinate.x) / worldSize.x, (world.y - locator.topLeftWorldCoordinate.y) / worldSize.y);
        var pixel = locator.topLeftPixelCoordinate + Vector2.Scale(t, locator.bottomRightPixelCoordinate - locator.topLeftPixelCoordinate);
        var size = miniMapLocatorSO.textureSize;
        // Moves the origin from the image's top-left to its centre and turns y upward.
        return new Vector3(pixel.x - size.x * 0.5f, size.y * 0.5f - pixel.y, 0f);
    }
}

/// <summary>The rune quest's objects in the level.</summary>
public class RuneQuest_References : MonoBehaviour
{
}

/// <summary>A one-way platform, kept in the level's Registry.</summary>
public class OWPComponent : MonoBehaviour
{
}

/// <summary>An object that belongs to a dimension, kept in the level's Registry.</summary>
public class DimensionTag : MonoBehaviour
{
}
