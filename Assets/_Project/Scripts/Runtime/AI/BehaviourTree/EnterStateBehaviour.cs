/*
 * On start, switches the state machine to the configured state. The editor node is labelled with
 * that state, e.g. "Enter State Idle".
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;

public class EnterStateBehaviour : BaseBehaviour
{
    [SerializeField]
    private CharacterState state;

    protected override string Name => "Enter State";

    public override void OnStart()
    {
        base.OnStart();
        CharacterStateMachine.ChangeState(state);
    }

    public override string OnDrawNodeText()
    {
        FriendlyName = $"Enter State {state}";
        return string.Empty;
    }
}
