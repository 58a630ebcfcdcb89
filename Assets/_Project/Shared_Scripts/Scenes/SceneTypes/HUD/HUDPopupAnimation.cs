using DG.Tweening;
using UnityEngine;

// A HUD element's popup, replayed by HUDSceneManager when the HUD shows or a menu closes: the element grows from nothing
// to its popup scale.
public class HUDPopupAnimation : MonoBehaviour
{
    [SerializeField] private UI.Vector3TweenSettings popupTweenSettings = new() { value = Vector3.one };

    private Tween popupTween;

    public void PlayPopup()
    {
        popupTween?.Kill();
        transform.localScale = Vector3.zero;
        popupTween = UI.TweenVector3(() => transform.localScale, scale => transform.localScale = scale, popupTweenSettings, gameObject, false);
    }
}
