/*
 * Drives two segmented health bars from a HealthComponent and rebuilds the segment objects
 * whenever the segment count changes. It also fires UnityEvents on a health threshold and on
 * healing at full health. Awake picks the health source, optionally shares the segment count with
 * save data, and sets up the segment and heal subscriptions. Start snaps the bars to the first
 * health value and animates every later value.
 */
using System.Linq;
using R3;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using UnityEngine.Events;

public class HealthBarWithSegmentsUI : MonoBehaviour
{
    public HealthComponent healthComponent;
    [Inject] public IObjectResolver ObjectResolver;
    [Inject] public HealthComponent InjectedHealthComponent;
    [Inject] public EnergyComponent EnergyComponent;
    [SerializeField] private bool useInjectedHealthComponent = true;

    [SerializeField] private int amountNeededForFlash = 33;


    public HealthBarWithSegmentsFillAmountUI healthBarWhite;
    public HealthBarWithSegmentsFillAmountUI healthBarRed;
    [SerializeField] private UnityEvent flashEvent;
    [SerializeField] private GameObject segmentsRoot;
    [SerializeField] private UnityEvent healPressedWhenHealthFull;

    [Header("Only ONE health bar should have this flag set to true")]
    [SerializeField] private bool useSaveDataSegments;
    [SerializeField] private GameObject segment;
    public SerializableReactiveProperty<uint> healthSegments = new(4);
    
    private void Awake()
    {
        if (useInjectedHealthComponent)
        {
            healthComponent = InjectedHealthComponent;
        }

        if (useSaveDataSegments)
        {
            if (ObjectResolver != null)
            {
                var saveDataFactory = ObjectResolver.Resolve<System.Func<SaveData>>();
                if (saveDataFactory != null)
                {
                    // The saved count is copied in before subscribing below, so the first rebuild
                    // uses it rather than the default of 4.
                    healthSegments.Value = saveDataFactory().healthSegments.Value;
                    saveDataFactory().healthSegments = healthSegments;
                }
                else
                {
                    _Logger.LogError("No save data factory");
                }
            }
            else
            {
                _Logger.LogError("No object resolver provided");
            }
        }

        // Requires both health at or above max and energy above amountNeededForFlash; for example,
        // healing at full health with 20 energy and a threshold of 33 raises nothing.
        healthComponent.HealPressed
            .Where(_ => healthComponent.currentHealth.Value >= healthComponent.maxHealth.Value && EnergyComponent.currentEnergy.Value > amountNeededForFlash)
            .Subscribe(_ => healPressedWhenHealthFull?.Invoke())
            .AddTo(this);

        healthSegments
            .Subscribe((segments) =>
                {
                    if (segments < 2)
                    {
                        _Logger.LogError("HealthSegments are too few");
                    }
                
                    // Destroy takes effect at the end of the frame, so destroying while iterating
                    // the transform is fine, but the old children still exist during the layout
                    // rebuild below.
                    foreach (Transform child in segmentsRoot.transform)
                    {
                        if (child == null)
                            continue;
                    
                        Destroy(child.gameObject);
                    }

                    // Creates segments − 2 instances: 4 segments give 2, and 2 give none; a count
                    // of 0 or 1 makes the count negative and Range throws.
                    foreach (int _ in Enumerable.Range(0, (int)segments - 2))
                    {
                        Instantiate(segment, segmentsRoot.transform);
                    }

                    // Rebuilds the parent of segmentsRoot immediately so positions are current
                    // this frame; segmentsRoot must have a parent with a RectTransform.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(
                        segmentsRoot.transform.parent.GetComponent<RectTransform>());

                    // After a count change, the bars snap to the current health without animation.
                    UpdateHealthBar(healthComponent.currentHealth.Value, true);
                }
            )
            .AddTo(this);
    }

    public void Start()
    {
        // Take(1) and Skip(1) split one stream, so the first health value snaps the bars and every
        // later one animates.
        healthComponent.currentHealth.Take(1)
            .Subscribe(health => UpdateHealthBar(health, true))
            .AddTo(this);

        healthComponent.currentHealth
            .Skip(1)
            .Subscribe(health => UpdateHealthBar(health, false))
            .AddTo(this);

        healthComponent.currentHealth.Select(health => health > amountNeededForFlash)
            .DistinctUntilChanged()
            .WhereTrue()
            .AsUnitObservable()
            .Subscribe(flashEvent.Invoke)
            .AddTo(this);
        
    }
    
    private void UpdateHealthBar(int health, bool instant)
    {
        // Float division: 30 of 120 gives 0.25, which each fill component turns into a hidden
        // fraction of 0.75.
        float fillAmount = (float)health / (float)healthComponent.maxHealth.Value;
        healthBarWhite.UpdateFillAmount(fillAmount, instant);
        healthBarRed.UpdateFillAmount(fillAmount, instant);
    }
    
}
