/*
 * Allows blocking while the successful block count is at most the limit, e.g. with limit 5 a count
 * of 6 fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;

public class CanBlock : Conditional
{
    [SerializeField]
    private int successfulBlocks = 5;

    [Inject]
    public CharacterStateData CharacterStateData;

    public override TaskStatus OnUpdate()
    {
        if (CharacterStateData.variables.successfulBlocks.Value > successfulBlocks)
        {
            return TaskStatus.Failure;
        }

        return TaskStatus.Success;
    }
}
