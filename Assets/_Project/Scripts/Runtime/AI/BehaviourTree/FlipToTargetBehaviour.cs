/*
 * Turns the character to face its target in one step, then finishes with Success, or with Failure
 * when there is no target.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine.Unity;
using UnityEngine;
using VContainer;

public class FlipToTargetBehaviour : BaseBehaviour
{
    protected override string Name => "Flip To Target";

    public override void OnStart()
    {
        base.OnStart();

        if (CharacterStateData.target == null || CharacterStateData.target.Value == null)
        {
            status.Value = TaskStatus.Failure;
            return;
        }

        // Mathf.Sign gives 1 for a zero or positive x difference and -1 for a negative one.
        var flipDirection = (int)Mathf.Sign(CharacterStateData.target.Value.position.x - CharacterStateData.transform.position.x);

        CharacterStateData.animationHandler.SetFlip(flipDirection);
        // A playable controller also gets its Spine skeleton's ScaleX set, so the rendered
        // skeleton is mirrored to match.
        if (CharacterStateData is PlayableCharacterController playableCharacterController && flipDirection != 0)
        {
            playableCharacterController.skeletonAnimationSpineBoy.Skeleton.ScaleX = flipDirection > 0 ? 1 : -1;
        }


        // Immediately return success as this is a one-time action
        status.Value = TaskStatus.Success;
    }
}
