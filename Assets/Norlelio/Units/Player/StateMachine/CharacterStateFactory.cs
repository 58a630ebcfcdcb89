/*
 * Builds the state object for one CharacterState by pairing the injected settings entry for that
 * state with a container-resolved transition observer, the shared state data and the audio
 * manager; all fields come from VContainer injection, which must run before Create is called.
 */
using System.Collections.Generic;
using System.Linq;
using VContainer;

public class CharacterStateFactory
{
				[Inject]
				public CharacterStateData StateData;
				[Inject]
				public List<ICharacterStateSettings> StateSettings;
				[Inject]
				public IObjectResolver ObjectResolver;
				[Inject]
				public CharacterAudioManager AudioManager;

				public CharacterStateBase Create(CharacterState state)
				{
								var settings = StateSettings.FirstOrDefault(settings => settings.State == state);
								// With no matching entry the caller gets null and must handle it;
								// with duplicate entries the earlier one in the list wins.
								if (settings == null)
								{
												_Logger.LogError($"State settings for {state} not found add the state in CharacterPreafabBase/States");
												return null;
								}
								var stateTransitionObserver = ObjectResolver.Resolve<CharacterStateTransitionObserver>();
								var stateBase = new CharacterStateBase();
								stateBase.Initialize(StateData, state, settings, stateTransitionObserver, ObjectResolver, AudioManager);
								return stateBase;
				}
}
