/*
 * Turns the state machine's stream of current states into StateChangedEvent values that pair the
 * state just left with the one just entered. Each side carries its entry time, its animation
 * duration from the skeleton handler and the looping flag from its settings entry; only the left
 * state gets an exit time. Nothing runs until StateChanged is subscribed, and each subscription
 * builds its own pipeline.
 */
using ObservableCollections;
using OneOf;
using R3;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VContainer;


public class CharacterStateTransitionObserver
{
				[Inject]
				public CharacterStateMachine CharacterStateMachine;
				[Inject]
				public CharacterSkeletonAnimationHandler AnimationHandler;
				[Inject]
				public List<ICharacterStateSettings> StateSettings;

				/// <summary>
				/// Pairwise holds back the first value, so the state that is current at
				/// subscription yields no event; the first event comes on the next change.
				/// </summary>
				public Observable<StateChangedEvent<CharacterState>> StateChanged() => CharacterStateMachine.CurrentState.Select(state => (state, Time.time))
								.Pairwise()
								.Select(pair =>
								{
												(CharacterState PreviousState, float previous) = pair.Item1;
												(CharacterState CurrentState, float current) = pair.Item2;

												var PreviousLength = AnimationHandler.GetAnimationForState(PreviousState).Duration;
												var CurrentLength = AnimationHandler.GetAnimationForState(CurrentState).Duration;

												// First throws if a state has no settings entry,
												// whereas the factory logs an error and returns null
												// in that case.
												var PreviousSettings = StateSettings.First(settings => settings.State == PreviousState);
												var CurrentSettings = StateSettings.First(settings => settings.State == CurrentState);

												var PreviousIsTimed = !PreviousSettings.IsLooping;
												var CurrentIsTimed = !CurrentSettings.IsLooping;

												// This is read in the same emission as current, so
												// within one frame exitedAt and the new state's
												// entry time are equal.
												var exitedAt = Time.time;

												StateMetaData StateMetaDataPrevious = new(
												previous,          // EnteredAt
												PreviousLength,    // Length
												exitedAt,          // ExitedAt
												isLooping: !PreviousIsTimed       // IsTimed
												);

												StateMetaData StateMetaDataCurrent = new(
																current,
																CurrentLength,
																null,
																isLooping: !CurrentIsTimed
												);

												StateWithMetaData<CharacterState> PreviousStatePass = new StateWithMetaData<CharacterState>(PreviousState, StateMetaDataPrevious);
												StateWithMetaData<CharacterState> CurrentStatePass = new StateWithMetaData<CharacterState>(CurrentState, StateMetaDataCurrent);

												return new StateChangedEvent<CharacterState>(PreviousStatePass, CurrentStatePass);
								});
}
