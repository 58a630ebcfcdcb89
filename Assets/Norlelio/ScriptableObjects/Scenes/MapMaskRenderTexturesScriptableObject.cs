/*
 * Holds an array of render textures as an asset created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MapMaskRenderTexturesScriptableObject", menuName = "ScriptableObjects/UI/MapMaskRenderTexturesScriptableObject", order = 1)]
public class MapMaskRenderTexturesScriptableObject : ScriptableObject {
    public RenderTexture[] renderTextures;
}
