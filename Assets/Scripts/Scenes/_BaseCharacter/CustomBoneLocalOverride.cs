/*
 * Pins one Spine bone to a set local position. Start subscribes OverrideLocal to the skeleton's
 * UpdateLocal and finds the bone by name, and OnDestroy unsubscribes. Spine raises UpdateLocal
 * after animations are applied and before world transforms are computed, so the position set here
 * replaces the animated one each update.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using VContainer;

public class CustomBoneLocalOverride : MonoBehaviour
{
    public string boneName;
    public Vector2 localPosition;
    
    [Range(0f, 360f)]
    public float rotation;
    
    public SkeletonAnimation spineComponent;
    public Bone bone;

    [Inject] public CharacterStateData CharacterStateData;
    
    [Space]
    public bool trackDelta = true;
    [Space]
    public bool overrideRotation = true;
    
    public Vector3 delta = Vector3.zero;
    public Vector3 referenceBonePreviousFramePosition = Vector3.zero;

    private void Start()
    {
        spineComponent.UpdateLocal += OverrideLocal;

        // OverrideLocal uses this bone, so boneName has to name a bone in the skeleton.
        bone = spineComponent.skeleton.FindBone(boneName);
    }

    private void OnDestroy()
    {
        spineComponent.UpdateLocal -= OverrideLocal;
    }
    
    private void OverrideLocal(ISkeletonAnimation animated)
    {
        // Only localPosition is written here; the bone's other local values keep what the
        // animation gave them.
        bone.SetLocalPosition(localPosition);
    }
}
