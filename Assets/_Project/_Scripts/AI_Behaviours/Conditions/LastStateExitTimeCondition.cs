using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

/// <summary>
/// Succeeds when the elapsed time since the character last exited <see cref="state"/> satisfies
/// the comparison against <see cref="cooldownSeconds"/>. Uses the character's last exit
/// timestamps per state.
/// </summary>
public class LastStateExitTimeCondition : Conditional
{
    public enum ComparisonOperator
    {
        /// <summary> Elapsed &gt; cooldown </summary>
        GreaterThan,
        /// <summary> Elapsed ≥ cooldown </summary>
        GreaterThanOrEqual,
        /// <summary> Elapsed &lt; cooldown </summary>
        LessThan,
        /// <summary> Elapsed ≤ cooldown </summary>
        LessThanOrEqual
    }

    [Inject] public CharacterStateData CharacterStateData;
    [Inject] public CharacterHitDetectionService CharacterHitDetectionService;

    [Tooltip("The state whose last exit time is being checked.")]
    public CharacterState state;

    [Min(0f)]
    [Tooltip("Cooldown time in seconds to compare against.")]
    public float cooldownSeconds = 5f;

    [Tooltip("How to compare elapsed time to cooldown.")]
    public ComparisonOperator comparison = ComparisonOperator.GreaterThanOrEqual;

    [Tooltip("If true, Success when the state has no timestamp entry; otherwise Failure.")]
    public bool successIfMissing = true;
    
    public override TaskStatus OnUpdate()
    {
        // A state never exited has no entry and successIfMissing decides. With the defaults, a
        // cooldown that never started counts as elapsed.
        if (!CharacterStateData.variables.lastExitStateTime.Value.TryGetValue(state, out var exitTime))
            return successIfMissing ? TaskStatus.Success : TaskStatus.Failure;

        // Time.time is scaled game time, so the cooldown stops when timeScale is 0. Example: exit
        // at 12.0 and now 15.5 give 3.5 elapsed, which fails the default ≥ 5.
        var elapsed = Time.time - exitTime;

        // Out-of-range operator values fail rather than throw.
        var conditionMet = comparison switch
        {
            ComparisonOperator.GreaterThan => elapsed > cooldownSeconds,
            ComparisonOperator.GreaterThanOrEqual => elapsed >= cooldownSeconds,
            ComparisonOperator.LessThan => elapsed < cooldownSeconds,
            ComparisonOperator.LessThanOrEqual => elapsed <= cooldownSeconds,
            _ => false
        };

        return conditionMet ? TaskStatus.Success : TaskStatus.Failure;
    }
}
