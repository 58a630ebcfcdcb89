using DG.Tweening;
using UnityEngine;

// The HUD's canvas, shown and hidden by HUDSceneManager: Show fades its CanvasGroup in, Hide fades it out; a new fade cuts
// the running one.
public class ResizableCanvas : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private UI.FadeInOutTween fadeTweenSettings;

    private Tween fadeTween;

    public void Show()
    {
        fadeTween?.Kill();
        fadeTween = canvasGroup.FadeIn(fadeTweenSettings.@in, gameObject);
    }

    public void Hide()
    {
        fadeTween?.Kill();
        fadeTween = canvasGroup.FadeOut(fadeTweenSettings.@out, gameObject);
    }
}
