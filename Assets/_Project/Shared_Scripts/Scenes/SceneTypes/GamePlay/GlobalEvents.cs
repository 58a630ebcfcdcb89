using R3;

/// <summary>The gameplay's events that reach anyone in the gameplay scope (the main character's fate, levels loading, interactions
/// by the interactable's name).</summary>
public class GlobalEvents
{
    public readonly Subject<Unit> MainCharacterDeath = new();
    public readonly Subject<Unit> MainCharacterInstantKill = new();
    public readonly Subject<Unit> MainCharacterAttack = new();
    public readonly Subject<Unit> MainCharacterHit = new();
    public readonly Subject<Unit> LevelLoaded = new();
    public readonly Subject<string> Interact = new();
    public readonly Subject<string> InteractRelease = new();
}
