/*
 * Keeps the game's time scale as a reactive value and writes it, or 0 while paused, to
 * Time.timeScale. SkipCutscene ramps the value along a curve during a timeline, SlowTimeScale
 * plays a short hit slow-down tween, and held-button stepping adds clamped increments. These
 * coordinate through hitEffectTween and isSkippingCutscene: a running skip blocks hit slow-downs,
 * and either one blocks stepping.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.Playables;
using VContainer;
using Unit = R3.Unit;

public class TimeScale : MonoBehaviour
{
    public SerializableReactiveProperty<float> timeScale = new SerializableReactiveProperty<float>(1);
    public SerializableReactiveProperty<bool> isPaused = new SerializableReactiveProperty<bool>();
    [SerializeField] private float maxTimeScale = 10;

    [SerializeField] private float normalTimeScaleIncrement = 0.1f;
    [SerializeField] private float fastTimeScaleIncrement = 1f;

    [SerializeField] private float holdTime = 0.1f;
    [SerializeField] private float updateInterval = 0.1f;

    [SerializeField] private float textPopDuration = 0.1f;
    [SerializeField] private float textPopScale = 1.2f;
    [SerializeField] private float textColorDuration = 0.2f;

    [SerializeField] private Ease textColorEase = Ease.InOutSine;
    [SerializeField] private Ease textPopEase = Ease.OutBounce;

    private readonly Color White = new Color(1, 1, 1, 1);
    private readonly Color Transparent = new Color(1, 1, 1, 0);

    [Inject] public IInput input;

    [SerializeField] private float minTimeScale;

    [SerializeField] private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public float stopCutSceneTimeScaleDurationThreshold = 1f;
    public AnimationCurve skipCutSceneTimeScaleCurve = AnimationCurve.Linear(0, 10, 1, 10);

    [Header("Hit Effect Slow Time Scale")] [SerializeField]
    private bool useCurve = false;

    [SerializeField] private Ease hitEffectEaseIn = Ease.InQuad;
    [SerializeField] private Ease hitEffectEaseOut = Ease.OutQuad;

    [SerializeField] private float hitEffectDuration = 0.5f;
    [SerializeField] private float hitEffectTargetTimeScale = 0.1f;

    /// <summary>
    /// Read at every step, so holding the fast debug action switches to the larger increment
    /// mid-hold.
    /// </summary>
    private float TimeScaleMultiplier =>
        input.GetAction(DebugAction.FastTimeScale).IsDown() ? fastTimeScaleIncrement : normalTimeScaleIncrement;

    private bool isSkippingCutscene = false;

    private Tween hitEffectTween;

    private void Awake()
    {
        // The hit tween runs on unscaled time, so without this it would keep going and finish
        // during a pause.
        isPaused.Where(_ => hitEffectTween != null)
            .Subscribe(pause =>
            {
                if (pause)
                {
                    hitEffectTween.Pause();
                }
                else
                {
                    hitEffectTween.Play();
                }
            })
            .AddTo(this);

        // Pausing leaves timeScale.Value alone, so unpausing restores the last scale.
        this.timeScale
            .CombineLatest(isPaused, (scale, paused) => paused ? 0f : scale)
            .Subscribe(ApplyTimeScale)
            .AddTo(this);
    }

    public void Pause()
    {
        this.isPaused.Value = true;
    }

    public void Unpause()
    {
        this.isPaused.Value = false;
    }

    /// <summary>
    /// Sets timeScale from skipCutSceneTimeScaleCurve by progress between the skip's start time and
    /// duration times the threshold: duration 10, threshold 1, a start at 4 and director time 7
    /// give x = 0.5. Runs each frame while the director plays and is short of that point, then
    /// restores the scale saved at the start.
    /// </summary>
    public async UniTask SkipCutscene(PlayableDirector director)
    {
        // A second call during a skip returns at once.
        if (isSkippingCutscene) return;
        isSkippingCutscene = true;
        float originalTimeScale = timeScale.Value;
        double currentTime = director.time;
        while (this.gameObject != null && director != null &&
               director.state == PlayState.Playing &&
               director.time < director.duration * stopCutSceneTimeScaleDurationThreshold)
        {
            double t = director.time - currentTime;
            double span = director.duration * stopCutSceneTimeScaleDurationThreshold - currentTime;
            // Avoids dividing by zero when the skip starts at the stop point.
            if (span == 0) break;
            double x = t / span;
            x = Mathf.Clamp01((float) x);
            float targetTimeScale = Mathf.Clamp(skipCutSceneTimeScaleCurve.Evaluate((float) x), 0.1f, 100f);
            this.timeScale.Value = targetTimeScale;
            await UniTask.Yield(PlayerLoopTiming.Update, this.gameObject.GetCancellationTokenOnDestroy());
        }

        this.timeScale.Value = originalTimeScale;
        isSkippingCutscene = false;
    }

    /// <summary>
    /// Completing a running hit tween first also runs its completion callback, so effects do not
    /// stack. The duration is divided by the starting scale: 0.5 at a scale of 2 gives 0.25 seconds
    /// of unscaled time.
    /// </summary>
    public void SlowTimeScale(Unit _)
    {
        if (isSkippingCutscene) return;
        hitEffectTween?.Complete();

        var originalTimeScale = timeScale.Value;

        var duration = hitEffectDuration / originalTimeScale;

        // Curve mode writes the curve's values as absolute scales over the whole duration and
        // restores the starting scale at the end. The other mode eases to hitEffectTargetTimeScale
        // and back, half the duration each way: for example, 1 to 0.1 and back in 0.25 plus 0.25
        // seconds.
        if (useCurve)
        {
            hitEffectTween = DOTween.Sequence().Append(
                TweenTimeScale(originalTimeScale, originalTimeScale, duration, curve)).OnComplete(() =>
            {
                timeScale.Value = originalTimeScale;
                hitEffectTween = null;
            }).OnKill(() => { hitEffectTween = null; }).SetUpdate(true).SetLink(gameObject);
        }
        else
        {
            hitEffectTween = DOTween.Sequence()
                .Append(TweenTimeScale(originalTimeScale, hitEffectTargetTimeScale,
                    duration / 2f, hitEffectEaseIn))
                .Append(TweenTimeScale(hitEffectTargetTimeScale, originalTimeScale,
                    duration / 2f, hitEffectEaseOut)).OnComplete(() => { hitEffectTween = null; })
                .SetUpdate(true).SetLink(gameObject);
        }
    }

    private Tween TweenTimeScale(float from, float to, float duration, Ease ease)
    {
        return DOTween.To(() => timeScale.Value, x => timeScale.Value = x, to, duration).From(from)
            .SetEase(ease);
    }

    private Tween TweenTimeScale(float from, float to, float duration, AnimationCurve curve)
    {
        return DOVirtual.Float(0, 1, duration, t => { timeScale.Value = curve.Evaluate(t); }).SetUpdate(true);
    }

    /// <summary>
    /// After holdTime of unscaled holding, this steps at once and then every updateInterval until
    /// release, adding the increment times direction each time (+0.1 per step for direction 1 at
    /// the normal increment). Steps are dropped while a hit tween or a skip is active.
    /// </summary>
    private void SubscribeForHeldForDurationTimeScale(Observable<ActionButtonState> keyStateObservable, float direction)
    {
        keyStateObservable.HeldForDuration(holdTime, UnityTimeProvider.UpdateIgnoreTimeScale)
            .Where(_ => hitEffectTween == null && !isSkippingCutscene)
            .SelectMany(a => Observable.Interval(TimeSpan.FromSeconds(updateInterval), UnityTimeProvider.UpdateIgnoreTimeScale)
                .Prepend(Unit.Default).TakeUntil(keyStateObservable.WhenUp()).Where(_ =>
                    hitEffectTween == null &&
                    !isSkippingCutscene)
                .Select(__ => TimeScaleMultiplier * direction))
            .Subscribe(UpdateTimeScale)
            .AddTo(this);
    }

    private void UpdateTimeScale(float value)
    {
        // With the default max of 10, a step of +1 from 9.5 lands on 10.
        timeScale.Value = Mathf.Clamp(timeScale.Value + value, minTimeScale, maxTimeScale);
    }

    private void ApplyTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }
}
