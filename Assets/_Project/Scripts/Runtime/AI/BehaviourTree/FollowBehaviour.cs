/*
 * Moves the character horizontally toward its target until the horizontal gap is below the
 * threshold held in test, then succeeds. It fails if the target is lost during an update. On end
 * it zeroes movement input and returns to Idle.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[Serializable]
public class FollowBehaviour : BaseBehaviour
{
    public float test;
    private bool isTargetReached;

    protected override string Name => "Follow";

    public override void OnStart()
    {
        base.OnStart();
        // If the target is already in range at start, Run is not entered and the first update
        // reports Success.
        isTargetReached = IsTargetReached();

        if (isTargetReached)
        {
            return;
        }

        CharacterStateMachine.ChangeState(CharacterState.Run);
    }

    public override TaskStatus OnUpdate()
    {
        if (CharacterStateData.target.Value == null)
        {
            return TaskStatus.Failure;
        }

        var currentIsTargetReached = IsTargetReached();

        if (!currentIsTargetReached)
        {
            UpdateMovement();
        }

        return currentIsTargetReached ? TaskStatus.Success : TaskStatus.Running;
    }

    bool IsTargetReached()
    {
        if (CharacterStateData.target.Value == null)
        {
            return false;
        }

        // Only the x gap counts, e.g. with test 1.5 a gap of 1.2 is reached and 1.5 is not. With
        // no target this reports false.
        return Mathf.Abs((CharacterStateData.target.Value.position - CharacterStateData.transform.position).x) < test;
    }

    void UpdateMovement()
    {
        var horizontalDiff = (CharacterStateData.target.Value.position - CharacterStateData.transform.position).x;

        var isTargetRight = horizontalDiff > 0;
        // Input is always full magnitude toward the target, with no easing near it.
        CharacterStateData.HorizontalMovementInput.Value = isTargetRight ? 1 : -1;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        CharacterStateData.HorizontalMovementInput.Value = 0;
        CharacterStateMachine.ChangeState(CharacterState.Idle);
    }
}
