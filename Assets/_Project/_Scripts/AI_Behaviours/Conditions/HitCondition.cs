/*
 * Behavior tree condition that succeeds while the character's state machine is in the Hit state,
 * or also in AirHit when checkAirHit is set. It fails whenever a combat director reports that this
 * character holds an attack token. The director is looked up once from the injected container in
 * OnStart, so OnUpdate applies the token check only after that lookup succeeded. If there is no
 * director or no injected controller, the check skips straight to the state comparison.
 */
using BehaviorDesigner.Runtime.Tasks;
using VContainer;
using R3;

public class HitCondition : BaseCondition
{
    /// <summary>
    /// Indicates whether the condition should also check if the character is in the air.
    /// </summary>
    public bool checkAirHit = true;
    
    /// <summary>
    /// Enable debug logging to see what's happening with attack tokens
    /// </summary>
    public bool enableLogging = false;

    [Inject]
    public IObjectResolver Container;
    
    [Inject]
    public PlayableCharacterController CharacterController;
    
    private CombatDirector combatDirector;
    
    protected override string Name => "Is Hit (No Token)";

    public override void OnStart()
    {
        // Get combat director from container
        if (combatDirector == null && Container != null)
        {
            // TryResolve leaves combatDirector null when the container has no registration, and
            // the null check above keeps a director that was already found when the task starts
            // again.
            Container.TryResolve(out combatDirector);
        }
        
        if (enableLogging)
        {
            var currentState = CharacterStateData.StateMachine.CurrentState.CurrentValue;
            _Logger.Log($"HitCondition started for {CharacterController?.name}, current state: {currentState}", _Logger.LogCategory.General, true);
        }
    }
    
    public override TaskStatus OnUpdate()
    {
        var currentState = CharacterStateData.StateMachine.CurrentState.CurrentValue;
        
        // Check if character has an attack token
        if (combatDirector != null && CharacterController != null)
        {
            // The token check runs before any state comparison, so a token holder fails even while
            // in Hit or AirHit.
            var hasToken = combatDirector.HasAttackToken(CharacterController);
            if (hasToken)
            {
                if (enableLogging)
                {
                    _Logger.Log($"{CharacterController.name} has attack token, skipping hit check. Current state: {currentState}", _Logger.LogCategory.General, true);
                }
                // Don't interrupt during attack states when we have a token
                return TaskStatus.Failure;
            }
        }
        
        bool isHit = currentState == CharacterState.Hit;
        
        if (checkAirHit)
        {
            var isAirHit = currentState == CharacterState.AirHit;
            
            bool result = isHit || isAirHit;
            
            if (enableLogging)
            {
                _Logger.Log($"{CharacterController?.name} hit check: current state={currentState}, isHit={isHit}, isAirHit={isAirHit}, result={result}", _Logger.LogCategory.General, true);
            }
            
            // Either state succeeds: AirHit passes here although isHit is false.
            if (!result)
                return TaskStatus.Failure;
            
            return TaskStatus.Success;
        }

        // With checkAirHit off, an AirHit state counts as not hit and the task returns Failure.
        if (enableLogging)
        {
            _Logger.Log($"{CharacterController?.name} hit check: current state={currentState}, isHit={isHit}", _Logger.LogCategory.General, true);
        }
        
        if (!isHit)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
