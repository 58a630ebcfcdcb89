using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using VContainer;

/// <summary>
/// Succeeds only when fewer than maxTotems totems are in the list and none is closer than distance
/// to the character.
/// </summary>
public class ShouldSpawnTotemCondition : Conditional
{
    [Inject] public CharacterStateData CharacterStateData;
    [Inject] public IObjectResolver ObjectResolver;
    [Inject] public List<GateKeeperTotem> Totems;
    
    [UnityEngine.SerializeField]
    private float distance = 5f;
    [UnityEngine.SerializeField]
    private int maxTotems = 3;
    
    public override TaskStatus OnUpdate()
    {
        //Check if total totems spawned is less then custom max totems
        //If the totem amount is bigger then the custom max return false if not return true
        if (Totems.Count >= maxTotems)
        {
            return TaskStatus.Failure;
        }
        else
        {
            //Compare the distance of each totem with the distance variable
            //If the distance is within range then the totem should not spawn, returns false.
            if (Totems.Any(totem => UnityEngine.Vector3.Distance(totem.transform.position, CharacterStateData.transform.position) < distance))
            {
                return TaskStatus.Failure;
            }
        }
        
        return TaskStatus.Success;
    }
}
