/*
 * Succeeds when the hit-detection service reports that the configured attack state's area overlaps
 * the current target, checked on the front, the back or both. Fails at once when there is no
 * target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;

public class AttackCondition : Conditional
{
    [SerializeField]
    private CharacterState state = CharacterState.Attack1;

    [SerializeField]
    private bool checkFront = true;

    [SerializeField]
    private bool checkBack = true;

    [Inject]
    public CharacterStateData CharacterStateData;

    [Inject]
    public CharacterHitDetectionService CharacterHitDetectionService;

    public override TaskStatus OnUpdate()
    {
        var target = CharacterStateData.target.Value;

        if (!target)
        {
            return TaskStatus.Failure;
        }

        var result = false;

        // Front and back results are OR-ed, so either side is enough. With both flags off the
        // result stays false and the task fails.
        if (checkFront)
        {
            result |= CharacterHitDetectionService.CheckOverlap(
                state,
                target,
                transform);
        }

        if (checkBack)
        {
            result |= CharacterHitDetectionService.CheckOverlap(
                state,
                target,
                transform,
                checkBack: true);
        }

        return result ? TaskStatus.Success : TaskStatus.Failure;
    }

    /// <summary>
    /// Renames the editor node after the configured state, e.g. "Attack1 Condition", and adds no
    /// extra text.
    /// </summary>
    public override string OnDrawNodeText()
    {
        FriendlyName = state + " Condition";
        return string.Empty;
    }
}
