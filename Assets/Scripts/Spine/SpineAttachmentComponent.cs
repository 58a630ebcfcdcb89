using Spine.Unity;
using UnityEngine;

/// <summary>One slot of a character's skeleton (an amulet, the eyes) shown or hidden by its alpha.</summary>
public class SpineAttachmentComponent : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public string slotName;

    public void ChangeAlpha(float alpha)
    {
        // Found by name on every call, and a name the skeleton lacks changes nothing. alpha runs
        // 0..1.
        var slot = skeletonAnimation.Skeleton.FindSlot(slotName);
        if (slot != null)
        {
            slot.A = alpha;
        }
    }
}
