using UnityEngine;
using Spine.Unity;

public class SpineResetOnEnable : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation; // Връзка със Spine Skeleton Animation

    private void OnEnable()
    {
        if (skeletonAnimation == null) return;

        // Поддържаме анимацията активна след връщане от Recent Apps
        Spine.TrackEntry currentEntry = skeletonAnimation.AnimationState.GetCurrent(0);

        if (currentEntry != null)
        {
            // Restarts the current track-0 animation from time 0 with its loop setting. Apply
            // poses the skeleton now instead of at the next update.
            skeletonAnimation.AnimationState.SetAnimation(0, currentEntry.Animation, currentEntry.Loop);  // Поддържаме текущата анимация
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.skeleton);  // Приложаваме анимацията
        }
    }
}
