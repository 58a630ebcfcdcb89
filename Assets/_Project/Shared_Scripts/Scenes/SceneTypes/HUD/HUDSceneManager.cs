using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using Unit = R3.Unit;
using Spine.Unity;
using Spine;

public class HUDSceneManager : SceneManagerBase
{
    [SerializeField] private SkipCutSceneButton skipCutSceneButton;
    [SerializeField] private ResizableCanvas resizableCanvas;
    [SerializeField] private SkeletonGraphic deathShutterAnimation;
    
    
    [Header("Coins")]
    [SerializeField] private TMP_Text coinText;
    [SerializeField] private Image coinImage;
    
    [Header("Collectable Coins")]
    [SerializeField] private TMP_Text collectableCoinsText;
    [SerializeField] private CanvasGroup collectableCoinsCanvasGroup;
    [SerializeField] private UI.FadeInOutTween collectableCoinsTweenSettings;
    
    [Header("Playtime")]
    [SerializeField] private TMP_Text timePlayedText;
    [SerializeField] private string timePlayerTextFormatter = @"hh\:mm\:ss";
    [SerializeField] private Image isInDimension;
    [SerializeField] private Image isInDimension2;
    
    // Coin Animation Settings
    [Header("Coin Animation")][SerializeField] private float coinAnimationDuration = 0.5f;
    [SerializeField] private float coinAnimationScale = 1.5f;
    [SerializeField] private int coinAnimationVibrato = 10;
    [SerializeField] private float coinAnimationElasticity = 1f;
    [SerializeField] private Ease coinAnimationEase = Ease.OutQuart;

    [Header("Popup Animations")]
    [SerializeField] private List<HUDPopupAnimation> popupAnimations;

    [Inject] public MainCharacterPlayableCharacterController MainCharacterPlayableCharacterController;
    [Inject] public GamePlaySceneManager GamePlaySceneManager;
    [Inject] public Func<SaveData> saveDataFactory;
    [Inject] public LevelLoaderData levelLoaderData;
    SaveData saveData;
    Tween coinImageTween;
    Tween collectableCoinsTween;

    readonly Subject<Unit> shuttersOpened = new();
    readonly Subject<Unit> stopCamera = new();
    
    public Observable<Unit> ShuttersOpened => shuttersOpened;
    public Observable<Unit> StopCamera => stopCamera;

    public override void Awake()
    {
        base.Awake();
        saveData = saveDataFactory();
        
        deathShutterAnimation.AnimationState.Event += OnDeathShutterEvent;
        GamePlaySceneManager.Coins.Subscribe(CoinTextUpdate).AddTo(this);
        
        var combine =  GamePlaySceneManager.CollectedCoins
            .CombineLatest(GamePlaySceneManager.MaxCollectedCoins, (coins, max) => (coins, max));

        combine.Take(1)
            .Subscribe(pair =>
            {
                CollectableCoinsTextUpdate(pair.coins, pair.max, true);
            })
            .AddTo(this);
        combine.Skip(1)
            .Subscribe(pair =>
            {
                CollectableCoinsTextUpdate(pair.coins, pair.max, false);
            })
            .AddTo(this);


        LevelLoaderData.RequestSceneDeactivation
            .Where(sceneName => sceneName is SceneName.GameUIScene or SceneName.PauseMenu)
            .Subscribe(_ =>
            {
               PlayPopupAnimations();
            }).AddTo(this);
    }

    private void Update()
    {
        timePlayedText.text = TimeSpan.FromSeconds(saveData.playTimeSeconds).ToString(timePlayerTextFormatter);
    }

    public void CoinTextUpdate(int coins)
    {
        if (coinImageTween != null)
        {
            coinImageTween.Complete();
        }

        coinImageTween = coinImage.transform.DOPunchScale(
            Vector3.one * coinAnimationScale, 
            coinAnimationDuration, 
            coinAnimationVibrato, 
            coinAnimationElasticity)
            .SetEase(coinAnimationEase);

        coinText.text = coins.ToString();
    }

    public void CollectableCoinsTextUpdate(int coins, int max, bool instant)
    {
        collectableCoinsTween?.Kill();
        collectableCoinsText.text = $"{coins}/{max}";
        collectableCoinsTween = collectableCoinsCanvasGroup.FadeInOut(collectableCoinsTweenSettings, gameObject, instant);
    }

    private void OnDeathShutterEvent(TrackEntry trackentry, Spine.Event e)
    {
        if (e.Data.Name == "shutterOpened")
        {
            OnDeathShutterShuttersOpened();
        }
        
        if(e.Data.Name == "stopCamera")
        {
            stopCamera.OnNext(Unit.Default);
        }
    }

    public void PlayDeathShutterAnimation()
    {
        deathShutterAnimation.AnimationState.SetAnimation(0, "shutterOpened", false);
    }

    public void OnDeathShutterShuttersOpened()
    {
        shuttersOpened.OnNext(Unit.Default);
    }
    
    public void Show()
    {
        resizableCanvas.Show();
        PlayPopupAnimations();
    }

    private void PlayPopupAnimations()
    {
        foreach (var animation in popupAnimations)
        {
            animation.PlayPopup();
        }
    }

    public void Hide()
    {
       resizableCanvas.Hide();
    }

    private void OnDestroy()
    {
        if (deathShutterAnimation == null)
        {
            return;
        }
        deathShutterAnimation.AnimationState.Event -= OnDeathShutterEvent;
    }

    public void ToggleDimension()
    {

        isInDimension.gameObject.SetActive(!isInDimension.gameObject.activeSelf);
        if (isInDimension.gameObject.activeSelf)
        {
            isInDimension2.GetComponent<HUDDimensionMask>().Enable();
        }
        else
        {
            isInDimension2.GetComponent<HUDDimensionMask>().Disable();
        }
    }

}
