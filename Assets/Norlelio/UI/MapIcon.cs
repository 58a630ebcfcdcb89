using UnityEngine;

// empty classes are used to identify icons
public class MapIcon : MonoBehaviour { }
/// <summary>
/// Marks icons that carry a text label, so snapping can skip them.
/// </summary>
public class MapIconText : MonoBehaviour { 
    public LocalizedTMP localizedText;
}
