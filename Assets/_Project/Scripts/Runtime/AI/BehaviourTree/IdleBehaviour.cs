/*
 * Keeps the character idle for a fixed or randomly drawn number of seconds, counting down each
 * frame, then reports Success.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[Serializable]
public class IdleBehaviour : BaseBehaviour
{
    public float waitTime = 2f;
    public bool randomWait;
    public float randomWaitMin = 1f;
    public float randomWaitMax = 3f;

    private float timer;

    protected override string Name => "Idle";

    public override void OnStart()
    {
        base.OnStart();

        // With randomWait, the duration is a float drawn from randomWaitMin to randomWaitMax, e.g.
        // 1 to 3 seconds with the defaults.
        timer = randomWait ? UnityEngine.Random.Range(randomWaitMin, randomWaitMax) : waitTime;

        CharacterStateMachine.ChangeState(CharacterState.Idle);
        CharacterStateData.HorizontalMovementInput.Value = 0;
        Logger.Log($"Starting idle behaviour for {timer} seconds");
    }

    public override TaskStatus OnUpdate()
    {
        timer -= Time.deltaTime;

        return timer <= 0 ? TaskStatus.Success : TaskStatus.Running;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        // Movement input is cleared on end, but the state is left unchanged.
        CharacterStateData.HorizontalMovementInput.Value = 0;
    }
}
