/*
 * Plays one configurable tween through the UI helper on a CanvasGroup, a Graphic or a Transform,
 * chosen by tweenType. It runs automatically on Start or OnEnable, or by a call to Play. Only the
 * settings field that matches tweenType is read. Play always stops the previous tween first, and
 * OnDisable stops it, so at most one tween from this component runs at a time.
 */
using UnityEngine;
using DG.Tweening;

public class UITweenAnimator : MonoBehaviour
{
    public enum TweenType
    {
        CanvasGroupFade,
        CanvasGroupFadeIn,
        CanvasGroupFadeOut,
        CanvasGroupFadeInOut,
        GraphicColor,
        LocalRotation
    }
    
    public enum PlayOn
    {
        Manual,
        /// <summary>
        /// OnEnable runs on every activation, so the tween replays each time the object is enabled
        /// again.
        /// </summary>
        OnEnable,
        /// <summary>
        /// Start runs once per component, so this mode plays only on the first activation.
        /// </summary>
        Start
    }
    
    [Header("Animation Settings")]
    [SerializeField] private TweenType tweenType = TweenType.CanvasGroupFadeIn;
    [SerializeField] private PlayOn playOn = PlayOn.OnEnable;
    
    [Header("Tween Settings")]
    [SerializeField] private UI.FloatTweenSettings floatSettings;
    [SerializeField] private UI.FadeInTweenSettings fadeInSettings;
    [SerializeField] private UI.FadeOutTweenSettings fadeOutSettings;
    [SerializeField] private UI.FadeInOutTween fadeInOutSettings;
    [SerializeField] private UI.ColorTweenSettings colorSettings;
    [SerializeField] private UI.Vector3TweenSettings rotationSettings;
    
    [Header("Target Components")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private UnityEngine.UI.Graphic graphic;
    [SerializeField] private Transform targetTransform;
    
    /// <summary>
    /// The running tween, or null after Stop or when Play found no target component.
    /// </summary>
    private Tween _currentTween;
    
    void Start()
    {
        if (playOn == PlayOn.Start)
        {
            Play();
        }
    }
    
    void OnEnable()
    {
        if (playOn == PlayOn.OnEnable)
        {
            Play();
        }
    }
    
    void OnDisable()
    {
        Stop();
    }
    
    /// <summary>
    /// instant is passed straight to the UI helpers. PlayInstant is the parameterless way to call
    /// it with true.
    /// </summary>
    public void Play(bool instant = false)
    {
        Stop();
        
        switch (tweenType)
        {
            case TweenType.CanvasGroupFade:
                // Each CanvasGroup case falls back to a CanvasGroup on this object and caches it
                // in the field. If none exists, nothing plays and _currentTween stays null.
                if (canvasGroup == null)
                    canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    _currentTween = UI.FloatTween(canvasGroup, floatSettings, gameObject, instant);
                break;
                
            case TweenType.CanvasGroupFadeIn:
                if (canvasGroup == null)
                    canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    _currentTween = UI.FadeIn(canvasGroup, fadeInSettings, gameObject, instant);
                break;
                
            case TweenType.CanvasGroupFadeOut:
                if (canvasGroup == null)
                    canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    _currentTween = UI.FadeOut(canvasGroup, fadeOutSettings, gameObject, instant);
                break;
                
            case TweenType.CanvasGroupFadeInOut:
                if (canvasGroup == null)
                    canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    _currentTween = UI.FadeInOut(canvasGroup, fadeInOutSettings, gameObject, instant);
                break;
                
            case TweenType.GraphicColor:
                if (graphic == null)
                    graphic = GetComponent<UnityEngine.UI.Graphic>();
                if (graphic != null)
                    _currentTween = UI.TweenColor(graphic, colorSettings, gameObject, instant);
                break;
                
            case TweenType.LocalRotation:
                if (targetTransform == null)
                    targetTransform = transform;
                if (targetTransform != null)
                    _currentTween = UI.LocalRotate(targetTransform, rotationSettings, gameObject, instant);
                break;
        }
    }
    
    public void PlayInstant()
    {
        Play(true);
    }
    
    public void Stop()
    {
        // Kill(false) stops without jumping to the end values, so the target keeps whatever value
        // it had reached.
        _currentTween?.Kill(false);
        _currentTween = null;
    }
    
    /// <summary>
    /// Always replays with instant false, so the tween animates from the start.
    /// </summary>
    public void Restart()
    {
        Stop();
        Play();
    }
}
