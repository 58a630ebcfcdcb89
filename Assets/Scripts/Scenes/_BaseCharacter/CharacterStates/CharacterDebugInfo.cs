/*
 * Debug hooks for a character: two text fields, active and inactive token objects, a combat
 * director reference, and toggles for logging, input recording and playback. Within this class
 * only logStateMachine is wired, in Awake.
 */
using VContainer;
using R3;
using R3.Triggers;
using TMPro;
using UnityEngine;

public class CharacterDebugInfo : MonoBehaviour
{
    public TMP_Text debugText1;
    public TMP_Text debugText2;
    
    public GameObject activeMeleeToken;
    public GameObject inactiveMeleeToken;
    public GameObject activeRangeToken;
    public GameObject inactiveRangeToken;
    
    /// <summary>
    /// Awake dereferences this logger, and the toggle sends its current value on subscribe, so the
    /// logger must be injected before Awake runs.
    /// </summary>
    [Inject] public LoggerWithCategory logger;

    public SerializableReactiveProperty<bool> logStateMachine = new SerializableReactiveProperty<bool>(false);
    public SerializableReactiveProperty<bool> logSpineEvents = new SerializableReactiveProperty<bool>(false);
    
    public SerializableReactiveProperty<bool> recordInput = new SerializableReactiveProperty<bool>(false);
    public SerializableReactiveProperty<bool> playbackInput = new SerializableReactiveProperty<bool>(false);
    
    public CombatDirector combatDirector;

    // The character's log (its state machine's changes among them) goes to the console while logStateMachine is on.
    private void Awake() => logStateMachine.Subscribe(on => logger.WriteToConsole = on).AddTo(this);
}
