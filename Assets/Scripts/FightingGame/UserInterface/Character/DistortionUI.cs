/*
 * Shows and hides an effect by tweening the "_Alpha" and "_Squircle" properties of a material
 * through the UI tween helper. Show and Hide first clear the disposables holding the previous
 * call's tweens. They then reuse the @in or @out settings, changing only the target value before
 * each of the two Fade calls.
 */
using DG.Tweening;
using R3;
using UnityEngine;
using UITween = UI;

public class DistortionUI : MonoBehaviour
{
    [SerializeField] private Material material;

    [SerializeField] private float squircleAmountShow = 5.76f;
    /// <summary>
    /// The _Squircle target used by Hide, where Show uses squircleAmountShow.
    /// </summary>
    [SerializeField] private float squircleAmountHide = 1000f;

    [SerializeField] private UITween.FadeInOutTween fadeTweenSettings;

    CompositeDisposable disposables = new CompositeDisposable();
    
    
    public void Show()
    {
        disposables.Clear();
        gameObject.SetActive(true);
        // The @in settings are shared by both tweens: the target is 1 for _Alpha, then
        // squircleAmountShow for _Squircle.
        fadeTweenSettings.@in.value = 1f;
        UITween.Fade(material, fadeTweenSettings.@in, gameObject, "_Alpha").AddTo(disposables);
        
        fadeTweenSettings.@in.value = squircleAmountShow;
        UITween.Fade(material, fadeTweenSettings.@in, gameObject, "_Squircle").AddTo(disposables);
    }
    
    public void Hide()
    {
        disposables.Clear();
        fadeTweenSettings.@out.value = 0f;
        // The object is deactivated only when the alpha fade completes, so the fade-out stays
        // visible while it plays.
        UITween.Fade(material, fadeTweenSettings.@out, gameObject, "_Alpha").OnComplete(() => gameObject.SetActive(false)).AddTo(disposables);
        
        fadeTweenSettings.@out.value = squircleAmountHide;
        UITween.Fade(material, fadeTweenSettings.@out, gameObject, "_Squircle").AddTo(disposables);
    }
}
