using ObservableCollections;
using OneOf;
using R3;

public class CharacterStateMachine : StateMachine<CharacterStateData, CharacterState, CharacterEvent>
{
				public CharacterStateMachine(StateMachine<CharacterStateData, CharacterState, CharacterEvent> stateMachine) : base(stateMachine)
				{

				}
}
