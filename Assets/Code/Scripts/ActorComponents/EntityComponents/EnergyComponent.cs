/*
 * Holds an integer energy pool as reactive properties and keeps every write between 0 and
 * maxEnergy. Subscriptions made in Awake, and tied to the component's lifetime, turn value changes
 * and failed use attempts into UnityEvents.
 */
using R3;
using UnityEngine;
using UnityEngine.Events;

public class EnergyComponent : MonoBehaviour
{
    [BigHeader("Energy parameters")]

    public SerializableReactiveProperty<int> maxEnergy = new (100);
    public SerializableReactiveProperty<int> currentEnergy;
    public Subject<Unit> tryUseEnergy = new ();

    [SerializeField]
    public int energyToStartHealing = 33;

    /// <summary>
    /// With the default threshold of 33, energy 33 qualifies and 32 does not.
    /// </summary>
    public bool EnoughEnergyForHeal => currentEnergy.Value >= energyToStartHealing;

    [BigHeader("onEnergyChanged event")]
    public UnityEvent<int> OnEnergyChanged;

    [BigHeader("onOutOfEnergy event")]
    public UnityEvent OnOutOfEnergy;
    public UnityEvent OnNotEnoughEnergy;
    public void TakeEnergy(int amount)
    {
        // Example: 20 energy minus 33 clamps to 0, which then raises OnOutOfEnergy.
        currentEnergy.Value = Mathf.Clamp(currentEnergy.Value - amount, 0, maxEnergy.Value);
    }

    public void GiveEnergy(int amount)
    {
        currentEnergy.Value = Mathf.Clamp(currentEnergy.Value + amount, 0, maxEnergy.Value);
    }

    public void EnergyToFull()
    {
        currentEnergy.Value = maxEnergy.Value;
    }

    public void EnergyToZero()
    {
        currentEnergy.Value = 0;
    }

    public void Awake()
    {
        // A push onto tryUseEnergy raises OnNotEnoughEnergy only when energy is below the heal
        // threshold; no energy is spent here.
        tryUseEnergy
            .AsUnitObservable()
            .Where(_ => !EnoughEnergyForHeal)
            .Subscribe(_ =>
            {
                OnNotEnoughEnergy?.Invoke();
            })
            .AddTo(this);
        
        // Subscribing delivers the current value at once, so OnEnergyChanged fires during Awake,
        // and OnOutOfEnergy does too if energy starts at zero.
        currentEnergy
            .DistinctUntilChanged()
            .Where(energy => energy >= 0)
            .Subscribe(OnEnergyChanged.Invoke)
            .AddTo(this);

        currentEnergy
            .DistinctUntilChanged()
            .Where(energy => energy == 0)
            .AsUnitObservable()
            .Subscribe(OnOutOfEnergy.Invoke)
            .AddTo(this);
    }
}
