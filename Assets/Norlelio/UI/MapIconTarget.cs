using System;
using UnityEngine;
using VContainer;

/// <summary>
/// This class is used to mark icons on the map.
/// </summary>
public class MapIconTarget : MonoBehaviour {
    [SerializeField] private MapIconType mapIconType;
    [SerializeField] private string text;
    [SerializeField] private GuidComponent guidComponent;
    [SerializeField] private bool hasKey;
    [SerializeField] private string key;
    [Inject] public Func<SaveData> SaveDataFactory;
    
    public MapIconType IconType => mapIconType;
    public string RawText => text;
    public bool HasKey => hasKey;
    public string Key => key;

    /// <summary>
    /// Used by external logic to directly mark the icon visible.
    /// </summary>
    public void Reveal() {
        // guidComponent and SaveDataFactory must be set. The GUID is the save key, so revealing
        // again overwrites the stored entry.
        var iconGuid = guidComponent.GetGuid();
        var saveData = SaveDataFactory();
        var iconData = new MapIconData {
            Level = gameObject.scene.name,
            WorldPosition = gameObject.transform.position.ToSaveData(),
            Type = mapIconType,
            Text = hasKey ? key : text,
            HasKey = hasKey,
            isVisible = true
        };
        
        saveData.AddMapIcon(iconGuid, iconData);
    }
    
    /// <summary>
    /// Used by external logic to directly mark the icon invisible.
    /// </summary>
    public void Hide() {
        var iconGuid = guidComponent.GetGuid();
        var saveData = SaveDataFactory();
        
        // Only icons already revealed are affected. For an unknown GUID this does nothing.
        if (saveData.mapIcons.TryGetValue(iconGuid, out var iconData)) {
            iconData.isVisible = false;
            saveData.AddMapIcon(iconGuid, iconData);
        }
    }
    
    /// <summary>
    /// Used by external logic to directly mark the icon visible.
    /// </summary>
    public void Show() {
        var iconGuid = guidComponent.GetGuid();
        var saveData = SaveDataFactory();
        
        if (saveData.mapIcons.TryGetValue(iconGuid, out var iconData)) {
            iconData.isVisible = true;
            saveData.AddMapIcon(iconGuid, iconData);
        }
    }
    
    /// <summary>
    /// Toggle visibility of the icon.
    /// </summary>
    /// <param name="visible">True to show, false to hide.</param>
    public void SetVisibility(bool visible) {
        if (visible) {
            Show();
        }
        else {
            Hide();
        }
    }
}
