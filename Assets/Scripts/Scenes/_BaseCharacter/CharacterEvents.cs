using R3;

/// <summary>A character's own events (one per character scope): attacks landed, hits taken, death, landing, teleports.</summary>
public class CharacterEvents
{
    public readonly Subject<TakeDamageResult[]> Attack = new();
    public readonly Subject<Damage> Hit = new();
    public readonly Subject<Unit> Death = new();
    public readonly Subject<Unit> InstantKill = new();
    public readonly Subject<Unit> Land = new();
    public readonly Subject<Unit> Teleported = new();
    public readonly Subject<Unit> AttackHeldInAttackHold1 = new();
}
