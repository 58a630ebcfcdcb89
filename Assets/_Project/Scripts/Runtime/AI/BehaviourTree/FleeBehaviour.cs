/*
 * Makes the character run away from its target for a fixed or random duration. On start it picks a
 * horizontal direction away from the target and enters Run. Each update adds frame time and
 * returns Success once the duration is reached. On end it clears input, returns to Idle and resets
 * the elapsed time for the next run.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[Serializable]
public class FleeBehaviour : BaseBehaviour
{
    private IDisposable timeOut;

    [SerializeField]
    private float time = 1f;

    [SerializeField]
    private float minRandomTime = 1f;

    [SerializeField]
    private float maxRandomTime = 2f;

    [SerializeField]
    private bool randomTime;

    private float t;
    private float elapsedTime;

    protected override string Name => "Flee";

    public override void OnStart()
    {
        base.OnStart();

        // Determine flee direction based on target position
        var fleeDirection = 0;
        if (CharacterStateData.target.Value == null)
        {
            // Integer Random.Range excludes the upper bound, so -1 and 1 are equally likely.
            fleeDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        }
        else
        {
            // A target at greater x means fleeing left (-1). Equal x values flee right.
            fleeDirection = CharacterStateData.target.Value.position.x > CharacterStateData.transform.position.x
                ? -1
                : 1;
        }

        CharacterStateData.HorizontalMovementInput.Value = fleeDirection;

        CharacterStateMachine.ChangeState(CharacterState.Run);
        // With randomTime, the duration is a float drawn between minRandomTime and maxRandomTime,
        // e.g. 1 to 2 seconds by default.
        t = randomTime ? UnityEngine.Random.Range(minRandomTime, maxRandomTime) : time;
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();
        elapsedTime += Time.deltaTime;

        return elapsedTime >= t ? TaskStatus.Success : TaskStatus.Running;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        CharacterStateData.HorizontalMovementInput.Value = 0;
        CharacterStateMachine.ChangeState(CharacterState.Idle);
        elapsedTime = 0f;
    }
}
