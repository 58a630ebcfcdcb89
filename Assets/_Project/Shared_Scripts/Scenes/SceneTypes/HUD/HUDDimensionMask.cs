using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The mask over the HUD's second dimension image, switched by HUDSceneManager.ToggleDimension: Enable fades its graphic in,
// Disable fades it out.
[RequireComponent(typeof(Graphic))]
public class HUDDimensionMask : MonoBehaviour
{
    [SerializeField] private UI.FadeInOutTween fadeTweenSettings;

    private Tween fadeTween;

    public void Enable() => Fade(fadeTweenSettings.@in);

    public void Disable() => Fade(fadeTweenSettings.@out);

    private void Fade(UI.FloatTweenSettings settings)
    {
        var graphic = GetComponent<Graphic>();
        fadeTween?.Kill();
        fadeTween = UI.TweenFloat(() => graphic.color.a, alpha => graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha), settings, gameObject, false);
    }
}
