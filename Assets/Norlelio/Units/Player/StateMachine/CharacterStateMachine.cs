using ObservableCollections;
using OneOf;
using R3;

public class CharacterStateMachine : StateMachine<CharacterStateData, CharacterState, CharacterEvent>
{
				/// <summary>
				/// Relies on CurrentState still holding the leaving state when PreExitState fires,
				/// so the exit time is stored under that state.
				/// </summary>
				public CharacterStateMachine(StateMachine<CharacterStateData, CharacterState, CharacterEvent> stateMachine) : base(stateMachine)
				{
								// Each state's enter and exit times (CharacterVariables), read by the animation timers and the AI.
								PreExitState.Subscribe(_ => globalState.variables.lastExitStateTime.Value[CurrentState.CurrentValue] = UnityEngine.Time.time);
								// Also runs for the starting state on subscribe, giving it an
								// enter time.
								CurrentState.Subscribe(state => globalState.variables.lastEnterStateTime.Value[state] = UnityEngine.Time.time);

				}
}
