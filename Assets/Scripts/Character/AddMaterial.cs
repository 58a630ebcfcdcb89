/*
 * Keeps an extra material on a Spine skeleton's mesh: Awake hooks the skeleton renderer's
 * mesh-and-materials update, each update puts the material back at index 0 if missing, and
 * OnDestroy unhooks the handler.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;

namespace Character
{
    public class AddMaterial : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public MeshRenderer meshRenderer;
        public Material material;

        public void Awake()
        {
            skeletonRenderer.OnMeshAndMaterialsUpdated += AddMaterialToMesh;
        }

        public void AddMaterialToMesh(SkeletonRenderer skeletonRenderer)
        {
            var materialsList = meshRenderer.materials.ToList();
            ////Check if the material is already on the list by it's name.
            if (materialsList.Any(m => m.name.Replace(" (Instance)", "") == material.name))
                return;

            materialsList.Insert(0, material);
            meshRenderer.materials = materialsList.ToArray();
        }

        public void OnDestroy()
        {
            skeletonRenderer.OnMeshAndMaterialsUpdated -= AddMaterialToMesh;
        }
    }
}
