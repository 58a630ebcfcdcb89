/*
 * Mini-map configuration asset holding icon prefabs per MapIconType, a coordinates text asset, the
 * map texture size, and per-scene rectangles that pair pixel corners with world corners.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( fileName = "MiniMapLocator", menuName = "MiniMapLocator")]
public class MiniMapLocatorSO: ScriptableObject {
    [SerializeField]
    public List<MapIconPrefabsSO> MapIconPrefabs;

    public TextAsset miniMapCoordinates;
    /// <summary>
    /// Defaults to 4096 by 4096; an inspector value overrides it.
    /// </summary>
    public Vector2 textureSize = new Vector2(4096,4096);
    public List<LevelLocator> LevelLocators = new();
    
    [System.Serializable]
    public class MapIconPrefabsSO {
        public MapIconType Type;
        public GameObject Prefab;
    }

    [System.Serializable]
    public class LevelLocator {
        /// <summary>
        /// A plain string, unlike the SceneName enum used by the scene assets.
        /// </summary>
        public string SceneName;
        [Header("Pixel Coordinates")]
        public Vector2 topLeftPixelCoordinate;
        public Vector2 bottomRightPixelCoordinate;
        [Header("World Coordinates")]
        public Vector2 topLeftWorldCoordinate;
        public Vector2 bottomRightWorldCoordinate;
    }
}

/// <summary>
/// Icon kinds that a MapIconPrefabsSO entry can assign a prefab to.
/// </summary>
public enum MapIconType {
    LevelText,
    Shrine,
    Portal,
    RhombusQuest_Lock,
    RhombusQuest_IsDoorSeen,
    RhombusQuest_Collectable,
    King,
    Lock,
    SavePoint,
    Vendor,
    PointOfInterest,
    Dead,
    Information,
    RhombQuest,
    MainCharacter,
}
