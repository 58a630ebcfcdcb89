/*
 * Plays a named animation once on track 0 of the assigned SkeletonGraphic, clearing that track
 * first; with no graphic assigned it only logs a warning.
 */
using UnityEngine;
using Spine.Unity;

public class SpineUIAnimationController : MonoBehaviour
{
    public SkeletonGraphic skeletonGraphic; // SkeletonGraphic компоненто

    // Метод за смяна на анимацията
    public void SetAnimation(string animationName)
    {
        if (skeletonGraphic != null)
        {
            skeletonGraphic.AnimationState.ClearTrack(0);
            skeletonGraphic.AnimationState.SetAnimation(0, animationName, false);
        }
        else
        {
            Debug.LogWarning("SkeletonGraphic не е зададен!");
        }
    }
}
