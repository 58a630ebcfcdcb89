/*
 * Hands the character's attack range token back to the combat director. It reports Success in
 * every case, including when the director or controller is missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using VContainer;


public class ReleaseAttackRangeTokenBehaviour : Action
{
    protected string Name => "Release Attack Range Token";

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
        // The director is looked up on every start. A failed lookup keeps whatever was cached
        // earlier.
        if (Container.TryResolve(out CombatDirector combatDirector))
        {
            this.combatDirector = combatDirector;
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (combatDirector != null && CharacterController != null)
        {
            combatDirector.ReleaseAttackRangeToken(CharacterController);
        }

        return TaskStatus.Success;
    }
}
