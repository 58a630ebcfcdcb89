/*
 * Drives an energy bar from EnergyComponent's reactive values. It moves a bar transform along
 * local Y, tweens the bar color between active and inactive settings, and flashes when energy
 * rises. It also raises UnityEvents for threshold crossings, reaching max, increases, decreases
 * and failed energy use. Start wires every subscription with AddTo(this), so all of them end with
 * this component. UpdateEnergyBar receives (previous, current) pairs and restarts each tween by
 * killing the one before it.
 */
using System;
using DG.Tweening;
using Lofelt.NiceVibrations;
using R3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UITween = UI;
using VContainer;

public class EnergyBarUI : MonoBehaviour
{
    [Inject] public EnergyComponent energyComponent;
    
    /// <summary>
    /// x is the bar's local Y at zero energy and y at full. For example, with (-100, 0), 30 of 120
    /// energy gives -75.
    /// </summary>
    public Vector2  energyBarFillRange;
    public Transform EnergyBarTransform;
    public float    energyBarFillDuration = 0.2f;
    public float    energyBarFillDelay;
    public Ease     energyBarFillEase     = Ease.OutQuint;
    
    private Tween energyBarTween;
    
    [FormerlySerializedAs("amountNeededForFlash")]
    [SerializeField]
    public int aboveEnergyThreshold = 33;
    [SerializeField]
    public int bellowEnergyThreshold = 33;

    [FormerlySerializedAs("flashEvent")]
    [SerializeField]
    public UnityEvent aboveEnergyThresholdEvent;
    
    [SerializeField]
    public UnityEvent notEnoughEnergyEvent;
    
    [SerializeField]
    public UnityEvent bellowEnergyThresholdEvent;

    public UnityEvent maxReached;
    public UnityEvent energyBarIncreased;
    public UnityEvent energyBarDecreased;
    

    [SerializeField]
    public Graphic graphic;
    [SerializeField]
    public Color flashColor;
    [SerializeField]
    private SerializableReactiveProperty<Color> _virtualColor;
    [SerializeField]
    private SerializableReactiveProperty<float> _virtualFlash;

    [SerializeField]
    private UITween.ColorTweenSettings inactive;
    [SerializeField]
    private UITween.ColorTweenSettings active;
    [SerializeField]
    private UITween.FloatTweenSettings flash;
    
    private Tween _colorTween;
    private Tween _flashTween;

    private void Start()
    {
        // Fires notEnoughEnergyEvent on each use attempt made while EnoughEnergyForHeal is false.
        energyComponent.tryUseEnergy
            .AsUnitObservable()   
            .Where(_ => !energyComponent.EnoughEnergyForHeal)
            .Subscribe(_ =>
            {
                notEnoughEnergyEvent?.Invoke();
            })
            .AddTo(this);
        
        
        energyComponent.currentEnergy
            .Select(energy => energy > aboveEnergyThreshold)
            .DistinctUntilChanged()
            .WhereTrue()
            .AsUnitObservable()
            .Subscribe(aboveEnergyThresholdEvent.Invoke)
            .AddTo(this);

        energyComponent.currentEnergy
            .Select(energy => energy < bellowEnergyThreshold)
            .DistinctUntilChanged()
            .WhereTrue()
            .AsUnitObservable()
            .Subscribe(bellowEnergyThresholdEvent.Invoke)
            .AddTo(this);
        
        // Prepend seeds Pairwise with the current snapshot. The first combined emission is then
        // delivered with a previous value instead of only being buffered.
        energyComponent.currentEnergy
            .CombineLatest(energyComponent.maxEnergy, (currentEnergy, maxEnergy) => ( currentEnergy, maxEnergy ))
            .Prepend(( energyComponent.currentEnergy.Value, energyComponent.maxEnergy.Value ))
            .Pairwise()
            .Subscribe(UpdateEnergyBar)
            .AddTo(this);

        _virtualFlash
            .CombineLatest(_virtualColor, ( flash, color ) => ( flash, color ))
            .Subscribe(pair =>
            {
                graphic.color = Color.Lerp(pair.color, flashColor, pair.flash);
            }).AddTo(this);
    }

    /// <summary>
    /// Restarts the color tween on every update but the flash only when energy rose. It then moves
    /// the bar and raises at most one of the max, increase or decrease events.
    /// </summary>
    private void UpdateEnergyBar((( int currentEnergy, int maxEnergy ) previousEnergy, ( int currentEnergy, int maxEnergy ) currentEnergy) energy)
    {
        var manyPoints = energy.currentEnergy.currentEnergy >= aboveEnergyThreshold;

        _colorTween?.Kill();
        _colorTween= UI.TweenColor(
            () => _virtualColor.Value,
            (x) => _virtualColor.Value = x,
            manyPoints ? active : inactive,
            gameObject);

        // The fraction current/max feeds Mathf.Lerp, which clamps it to 0..1. For example, 30/120
        // = 0.25 gives a quarter of the way from x to y.
        var fillY = Mathf.Lerp(energyBarFillRange.x, energyBarFillRange.y, (float) energy.currentEnergy.currentEnergy / energy.currentEnergy.maxEnergy);  

        bool increase = energy.currentEnergy.currentEnergy > energy.previousEnergy.currentEnergy;

        if(increase)
        {
            _flashTween?.Kill();
            _flashTween = UI.TweenFloat(
                () => _virtualFlash.Value,
                (x) => _virtualFlash.Value = x,
                flash,
                gameObject);
        }
        
        energyBarTween?.Kill();
        // SetLink ties the tween to this GameObject, so DOTween kills it when the object is
        // destroyed.
        energyBarTween = EnergyBarTransform
            .DOLocalMoveY(fillY, energyBarFillDuration)
            .SetDelay(energyBarFillDelay)
            .SetEase(energyBarFillEase)
            .SetLink(gameObject);

        // The checks are exclusive, and reaching max takes precedence over increase. An update
        // where only maxEnergy changed and current is below max raises none of the three events.
        if (energy.currentEnergy.currentEnergy == energy.currentEnergy.maxEnergy)
        {
            maxReached.Invoke();
        }
        else if(increase)
        {
            energyBarIncreased.Invoke();
        }
        else if (energy.currentEnergy.currentEnergy < energy.previousEnergy.currentEnergy)
        {
            energyBarDecreased.Invoke();
        }
    }
}
