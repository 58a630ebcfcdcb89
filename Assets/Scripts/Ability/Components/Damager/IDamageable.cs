public interface IDamageable
{
    bool CanGiveEnergy { get; }

    void ApplyEffect(IEffect effect);
}
