/*
 * Fades a CanvasGroup-backed background effect that belongs to one Selectable and SaveTile. Four
 * entry points pick different fade-in or fade-out settings for entering the view, selection
 * changes and leaving the view. Each kills the running tween first, so only one tween drives the
 * alpha at a time. Awake starts the effect invisible, and the getters let other code match this
 * effect to its selectable or tile.
 */
using DG.Tweening;
using R3;
using R3.Triggers;
using UnityEngine;
using UITween = UI;
using UnityEngine.UI;


public class BackgroundButtonEffectController : MonoBehaviour
{
    [SerializeField] private Selectable associatedSelectable;
    [SerializeField] private SaveTile associatedSaveTile;
    /// <summary>
    /// Its alpha is the only property the tweens here change.
    /// </summary>
    [SerializeField] private CanvasGroup effectCanvasGroup;
    
    [Header("Initial Show (when entering view)")]
    [SerializeField] private UI.FadeInTweenSettings initialFadeInSettings;
    
    [Header("Selection Change")]
    [SerializeField] private UI.FadeInTweenSettings fadeInSettings;
    [SerializeField] private UI.FadeOutTweenSettings fadeOutSettings;
    
    [Header("Exit (when leaving view)")]
    [SerializeField] private UI.FadeOutTweenSettings exitFadeOutSettings;
    
    /// <summary>
    /// The tween started by the latest fade call, which the next call and OnDestroy kill.
    /// </summary>
    private Tween currentTween;

    private void Awake()
    {
        // Starts hidden, so the effect appears only through one of the fade-in calls.
        effectCanvasGroup.alpha = 0f;
    }

    public Selectable GetAssociatedSelectable()
    {
        return associatedSelectable;
    }
    
    public SaveTile GetAssociatedSaveTile()
    {
        return associatedSaveTile;
    }

    public void InitialFadeIn()
    {
        currentTween?.Kill();
        currentTween = UITween.FadeIn(effectCanvasGroup, initialFadeInSettings, gameObject);
    }
    
    public void FadeIn()
    {
        currentTween?.Kill();
        currentTween = UITween.FadeIn(effectCanvasGroup, fadeInSettings, gameObject);
    }

    public void FadeOut()
    {
        currentTween?.Kill();
        currentTween = UITween.FadeOut(effectCanvasGroup, fadeOutSettings, gameObject);
    }
    
    public void ExitFadeOut()
    {
        currentTween?.Kill();
        currentTween = UITween.FadeOut(effectCanvasGroup, exitFadeOutSettings, gameObject);
    }

    private void OnDestroy()
    {
        // Stops a fade still running when this object is destroyed.
        currentTween?.Kill();
    }
}
