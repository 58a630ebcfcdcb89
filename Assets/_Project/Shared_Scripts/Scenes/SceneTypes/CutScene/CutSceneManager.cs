using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Lofelt.NiceVibrations;
using R3;
using R3.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using VContainer;
using DG.Tweening;

public class CutSceneManager : MonoBehaviour
{
    Subject<PlayableDirector> cutSceneStartedSubject = new Subject<PlayableDirector>();
    Subject<Unit> cutSceneEndedSubject = new Subject<Unit>();

    public Observable<PlayableDirector> CutSceneStarted => cutSceneStartedSubject;
    public Observable<Unit> CutSceneEnded => cutSceneEndedSubject;

    [SerializeField]
    [Inject]
    public List<PlayableDirector> playableDirectors;
    SerializableReactiveProperty<PlayableDirector> currentDirector = new (null);

    public ReadOnlyReactiveProperty<PlayableDirector> CurrentDirector => currentDirector;

    [SerializeField] private SerializableReactiveProperty<float> timeToSkipCutsceneSeconds = new (1f);
    [Inject] public TimeScale TimeScale;
    [Inject] public IInput Input;

    [SerializeField] private SerializableReactiveProperty<float> skipButtonHeldFor = new (0f);
    public ReadOnlyReactiveProperty<float> SkipButtonHeldFor => skipButtonHeldFor;

    public ReadOnlyReactiveProperty<float> TimeToSkipCutsceneSeconds => timeToSkipCutsceneSeconds;

    [Inject] public SkipCutSceneButton SkipCutSceneButton;

    [SerializeField] public SerializableReactiveProperty<bool> isSkippingCutscene = new (false);
    [SerializeField] private SerializableReactiveProperty<bool> isTimelinePausedBySignal = new (false);

    [Inject] public CinemachineBrainWrapper CinemachineBrainWrapper;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private UI.FadeInOutTween fadeInOutTween;
    private Tween canvasGroupTween;

    public static void BindCinemachineBrain(PlayableDirector director, Cinemachine.CinemachineBrain brain)
    {
        if (director.playableAsset == null)
        {
            return;
        }

        foreach (var output in director.playableAsset.outputs)
        {
            if (output.outputTargetType == typeof(Cinemachine.CinemachineBrain))
            {
                director.SetGenericBinding(output.sourceObject, brain);
            }
        }
    }

    public void Awake()
    {
        foreach (var playableDirector in playableDirectors)
        {
            BindCinemachineBrain(playableDirector, CinemachineBrainWrapper.cinemachineBrain);
        }

        SkipButtonHeldFor
            .Select(x => x/ TimeToSkipCutsceneSeconds.CurrentValue)
            .Subscribe(SkipCutSceneButton.SetFillAmount)
            .AddTo(this);

        CutSceneStarted
            .Subscribe(_ =>
            {
                canvasGroupTween?.Kill();
                canvasGroupTween = canvasGroup.FadeIn(fadeInOutTween.@in, gameObject, false);
            })
            .AddTo(this);

        cutSceneEndedSubject
            .Merge(isSkippingCutscene.WhereTrue().AsUnitObservable())
            .Subscribe(_ =>
            {
                canvasGroupTween?.Kill();
                canvasGroupTween = canvasGroup.FadeOut(fadeInOutTween.@out, gameObject, false);
            })
            .AddTo(this);

        CutSceneStarted
            .Subscribe(_ =>
            {
                isTimelinePausedBySignal.Value = false;
                Observable.EveryUpdate(UnityFrameProvider.Update)
                    .TakeUntil(cutSceneEndedSubject)
                    .TakeWhile(_=>!isSkippingCutscene.Value)
                    .Subscribe(_ =>
                    {
                        float delta = Time.unscaledDeltaTime;
                        skipButtonHeldFor.Value += delta * (Input.GetAction(SystemAction.Shoot).IsDown() ? 1 : -1);
                        skipButtonHeldFor.Value = Mathf.Clamp(skipButtonHeldFor.Value, 0, float.MaxValue);
                        if (skipButtonHeldFor.Value >= timeToSkipCutsceneSeconds.Value)
                        {
                            isSkippingCutscene.Value = true;
                            SkipCutScene();
                        }
                    }).AddTo(this);
                
                Input.GetAction(SystemAction.Interact).Pressed()
                    .TakeUntil(cutSceneEndedSubject)
                    .TakeWhile(_=>!isSkippingCutscene.Value)
                    .Subscribe(_ =>
                    {
                        ResumeTimeline();
                    }).AddTo(this);
                
            })
            .AddTo(this);

        cutSceneEndedSubject
            .Subscribe(_ =>
            {
                isSkippingCutscene.Value = false;
                isTimelinePausedBySignal.Value = false;
            })
            .AddTo(this);

        Observable.Merge(cutSceneEndedSubject,
                cutSceneStartedSubject.AsUnitObservable(),
                isSkippingCutscene.AsUnitObservable())
            .Subscribe(_ =>
            {
                skipButtonHeldFor.Value = 0;
            })
            .AddTo(this);

        foreach (var playableDirector in playableDirectors)
        {
            playableDirector.stopped += OnPlayableDirectorStopped;
            playableDirector.played += OnPlayableDirectorPlayed;
        }
    }

    public void SkipCutScene()
    {
        if (currentDirector.Value == null)
        {
            _Logger.Log("[SkipCutScene] No current director!");
            return;
        }

        _Logger.Log($"[SkipCutScene] Director: {currentDirector.Value.name}, State: {currentDirector.Value.state}");

        currentDirector.Value.Play();
        isTimelinePausedBySignal.Value = false;
        TimeScale.SkipCutscene(currentDirector.Value).Forget();
    }

    public void PauseCurrentTimeline()
    {
        if (isSkippingCutscene.Value)
        {
            return;
        }

        if (currentDirector.Value == null)
        {
            _Logger.Log("[PauseCurrentTimeline] No current director!");
            return;
        }

        _Logger.Log("[PauseCurrentTimeline] Pausing: " + currentDirector.Value.name);

        currentDirector.Value.Pause();
        isTimelinePausedBySignal.Value = true;
    }

    public void ResumeTimeline()
    {
        if (!isTimelinePausedBySignal.Value)
        {
            return;
        }

        if (currentDirector.Value == null)
        {
            _Logger.Log("[ResumeTimeline] No current director!");
            return;
        }

        _Logger.Log("[ResumeTimeline] Resuming: " + currentDirector.Value.name);

        currentDirector.Value.Play();
        isTimelinePausedBySignal.Value = false;
    }

    void OnPlayableDirectorStopped(PlayableDirector playableDirector)
    {
        currentDirector.Value = null;
        cutSceneEndedSubject.OnNext(Unit.Default);
    }

    void OnPlayableDirectorPlayed(PlayableDirector playableDirector)
    {
        currentDirector.Value = playableDirector;
        cutSceneStartedSubject.OnNext(playableDirector);
    }

    public void OnDestroy()
    {
        foreach (var playableDirector in playableDirectors)
        {
            playableDirector.stopped -= OnPlayableDirectorStopped;
            playableDirector.played -= OnPlayableDirectorPlayed;
        }
    }
}
