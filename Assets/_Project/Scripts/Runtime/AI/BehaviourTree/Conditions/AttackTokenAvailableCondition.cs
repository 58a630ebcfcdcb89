/*
 * Asks the combat director for an attack token for the injected character controller and succeeds
 * if one is granted. The director is looked up when the task first starts and then cached.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using VContainer;


public class AttackTokenAvailableCondition : Conditional
{
    protected string Name => "Attack Token Available";

    [Inject]
    public IObjectResolver Container;

    private CombatDirector combatDirector;

    [Inject]
    public PlayableCharacterController CharacterController;

    public override void OnAwake()
    {
        FriendlyName = Name;
    }

    public override void OnStart()
    {
        if (combatDirector == null && Container != null)
        {
            Container.TryResolve(out combatDirector);
        }
    }

    public override TaskStatus OnUpdate()
    {
        // Fails without asking when the director could not be resolved or no controller was
        // injected.
        if (combatDirector == null || CharacterController == null)
        {
            return TaskStatus.Failure;
        }

        return combatDirector.AcquireAttackToken(CharacterController) ? TaskStatus.Success : TaskStatus.Failure;
    }
}
