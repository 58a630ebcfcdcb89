/*
 * Tracks integer health as reactive properties and shapes incoming damage through optional random
 * scaling and min/max caps. It clamps health into 0..maxHealth and raises OnDeath only on the
 * transition to zero.
 */
using Lofelt.NiceVibrations;
using R3;
using UnityEngine;
using UnityEngine.Events;

public class HealthComponent : MonoBehaviour
{
    [BigHeader("Health parameters")]
    public SerializableReactiveProperty<int> maxHealth = new (100);
    public SerializableReactiveProperty<int> currentHealth;
    public Subject<Unit> HealPressed = new ();
    public Subject<Unit> HealStarted = new ();
    public Subject<Unit> HealEnded = new ();
    
    [Space(10)]
    public bool applyRandomHealth;
    [Space(10)]
    public int maxDamage;
    public int minDamage;
    public float minRandom = 0.5f;
    public float maxRandom = 1.5f;
    
    [BigHeader("onDeath event")]
    public UnityEvent OnDeath;

    [BigHeader("onHealthChanged event")]
    public UnityEvent<int> OnHealthChanged;

    public bool IsHealthFull => currentHealth.Value >= maxHealth.Value;

    public void Awake()
    {
        // Skip(1) drops the value the property replays on subscribe, so OnHealthChanged reports
        // only later changes.
        currentHealth.Skip(1).Where(health => health >= 0 && OnHealthChanged != null).Subscribe(OnHealthChanged.Invoke).AddTo(this);
    }

    public void TakeDamage(int damage)
    {
        // Captured first so that an already dead object does not raise OnDeath a second time.
        var wasDead = currentHealth.Value == 0;
        
        if (applyRandomHealth)
        {
            // Example: 10 damage with a roll of 1.2 rounds to 12.
            damage = Mathf.RoundToInt(damage * Random.Range(minRandom, maxRandom));
        }
        
        // A zero value disables each cap. The minimum is applied last, so it wins when it exceeds
        // maxDamage; with maxDamage 8 and minDamage 3, a hit of 12 becomes 8. With neither cap
        // set, negative damage heals up to maxHealth.
        if (maxDamage != 0)
        {
            damage = Mathf.Clamp(damage, 0, maxDamage);
        }
        
        if (minDamage != 0)
        {
            damage = Mathf.Clamp(damage, minDamage, int.MaxValue);
        }
        
        // Example: health 5 minus 8 clamps to 0 and fires OnDeath.
        currentHealth.Value = Mathf.Clamp(currentHealth.Value - damage, 0, maxHealth.Value);
        
        if (!wasDead && currentHealth.Value == 0)
        {
            OnDeath?.Invoke();
        }
    }

    public void Kill()
    {
        var wasDead = currentHealth.Value == 0;
        currentHealth.Value = 0;
        if (!wasDead && currentHealth.Value == 0)
        {
            OnDeath?.Invoke();
        }
    }

    public void Heal(int amount)
    {
        currentHealth.Value = Mathf.Clamp(currentHealth.Value + amount, 0, maxHealth.Value);
    }

    public void HealToFull()
    {
        currentHealth.Value = maxHealth.Value;
    }

}
