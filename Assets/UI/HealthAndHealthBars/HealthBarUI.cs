/*
 * Drives two fill-amount bars from a HealthComponent and fires UnityEvents on health thresholds.
 * Awake chooses the injected health source unless the flag is cleared, in which case the
 * serialized reference is used. That choice must happen before Start subscribes. Each health value
 * is divided by max health and written to both bars, which animate with their own delay and speed.
 */
using R3;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using UnityEngine.Events;

public class HealthBarUI : MonoBehaviour
{
    public HealthComponent healthComponent;
    [Inject] public HealthComponent InjectedHealthComponent;
    [Inject] public IObjectResolver ObjectResolver;
    [SerializeField] private bool useInjectedHealthComponent = true;


    public HealthBarFillAmountUI healthBarWhite;
    public HealthBarFillAmountUI healthBarRed;
    [SerializeField] private UnityEvent flashEvent;
    [SerializeField] private int amountNeededForFlash = 33;
    [SerializeField] private UnityEvent healPressedWhenHealthFull;


    private void Awake()
    {
        if (useInjectedHealthComponent)
        {
            healthComponent = InjectedHealthComponent;
        }
    }
    
    public void Start()
    {
        healthComponent.currentHealth.Subscribe(UpdateHealthBar)
            .AddTo(this);

        // Fires flashEvent each time health crosses from at most amountNeededForFlash to above it,
        // and on the first observed value if it already starts above; with threshold 33, values
        // 20, 40, 50 fire once.
        healthComponent.currentHealth.Select(health => health > amountNeededForFlash)
            .DistinctUntilChanged()
            .WhereTrue()
            .AsUnitObservable()
            .Subscribe(flashEvent.Invoke)
            .AddTo(this);
    
        // Reacts only to heal presses made while the component reports full health.
        healthComponent.HealPressed
            .Where(_ => healthComponent.IsHealthFull)
            .Subscribe(_ => healPressedWhenHealthFull?.Invoke())
            .AddTo(this);
    }
    
    public void UpdateHealthBar(int health)
    {
        // Both casts give float division: 50 of 100 yields 0.5 instead of integer 0.
        float fillAmount = (float)health / (float)healthComponent.maxHealth.Value;
        healthBarWhite.FillAmount.Value = fillAmount;
        healthBarRed.FillAmount.Value = fillAmount;
    }
}
