/*
 * Enters the ranged attack state. When the pre-spawn projectile animation event fires, the task
 * fails if the first projectile spawner finds no optimal angle. Otherwise this task sets no status
 * itself.
 */
using BehaviorDesigner.Runtime.Tasks;
using R3;
using UnityEngine;

[System.Serializable]
public class RangeAttackBehaviour : BaseBehaviour
{
    protected override string Name => "Range Attack";

    public override void OnStart()
    {
        base.OnStart();
        CharacterStateMachine.ChangeState(CharacterState.AttackRanged);

        CharacterStateData.animationHandler.OnAnimationEventUnitObservable(CharacterStateData.spineEvents.preSpawnProjectileEvent)
            .Subscribe(_ =>
            {
                // Only index 0 of the current spawner list is checked.
                if (!CharacterStateData.currentProjectileSpawners.Value[0].IsThereOptimalAngle())
                {
                    status.Value = TaskStatus.Failure;
                }
            })
            .AddTo(this);
    }

}
