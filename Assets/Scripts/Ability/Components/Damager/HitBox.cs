using System.Collections.Generic;
using R3;
using UnityEngine;

public class HitBox : MonoBehaviour, IDamageable
{
    public List<DamageComponentBase> ignoreDamaDamageComponents = new List<DamageComponentBase>();

    public bool IsBlocking;
    [SerializeField] private bool canGiveEnergy = true;

    private readonly Subject<Damage> potentialHit = new();
    private readonly Subject<Damage> hit = new();
    private readonly Subject<Damage> block = new();
    private readonly Subject<IEffect> effectToApply = new();

    public bool CanGiveEnergy => canGiveEnergy;
    public Observable<Damage> PotentialHit => potentialHit;
    public Observable<Damage> Hit => hit;
    public Observable<Damage> Block => block;
    public Observable<IEffect> EffectToApply => effectToApply;

    /// <summary>A damage reaches the box: blocked while blocking (when it can be), else a hit.</summary>
    public TakeDamageResult TakeDamage(Damage damage)
    {
        potentialHit.OnNext(damage);
        if (IsBlocking && damage.GetCanBeBlocked())
        {
            block.OnNext(damage);
            return new TakeDamageResult(TakeDamageResultType.Blocked, this);
        }

        hit.OnNext(damage);
        return new TakeDamageResult(TakeDamageResultType.NotBlocked, this);
    }

    public void ApplyEffect(IEffect effect) => effectToApply.OnNext(effect);
}
