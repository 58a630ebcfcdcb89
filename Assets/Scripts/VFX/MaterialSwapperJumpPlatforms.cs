/*
 * Switches this object's renderer between a base material and a swap material, and tracks which
 * one is shown so ToggleMaterial can flip between them.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MaterialSwapperJumpPlatforms : MonoBehaviour
{
	[Header("Материали")]
	[SerializeField] private Material baseMaterial;   // Massive Material
	[SerializeField] private Material swapMaterialReference;  // Temple Marble (reference only)

	private Renderer rend;
	private bool isSwapped = false;

    void Awake()
    {
            rend = GetComponent<Renderer>();

            if (baseMaterial != null)
                rend.material = baseMaterial;
    }

    // Сменя материала с reference материала
    public void SwapMaterial()
    {
        if (swapMaterialReference == null)
            return;

            rend.material = swapMaterialReference;
            // The flag changes only when a swap happens, so with no swap material each toggle
            // calls SwapMaterial again and nothing changes.
            isSwapped = true;
    }

    // Връща се към базовия (Mossive Material)
    public void RestoreBaseMaterial()
    {
        if (baseMaterial == null)
            return;
            
            rend.material = baseMaterial;
            isSwapped = false;
    }

    // Toggle
    public void ToggleMaterial()
    {
        // Awake has already applied baseMaterial, so the first toggle swaps.
        if (isSwapped)
                RestoreBaseMaterial();
            else
                SwapMaterial();
    }
}
