using Spine.Unity;

public class CharacterSkeletonAnimationHandler : SkeletonAnimationHandler<CharacterState>
{
    public CustomBoneLocalOverride referenceOverride;
    public SkeletonRootMotion skeletonRootMotion;
}
