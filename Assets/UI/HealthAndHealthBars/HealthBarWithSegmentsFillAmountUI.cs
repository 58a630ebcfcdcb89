/*
 * Shows a bar's fill by tweening the right padding of a RectMask2D instead of an Image fill. The
 * target is the hidden fraction 1 − fill, clamped to 0..1. The tween reads and writes padding.z as
 * a fraction of the mask's canvas width. For example, a fill of 0.75 on a 400-wide rect ends at a
 * right padding of 100.
 */
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarWithSegmentsFillAmountUI : MonoBehaviour
{
    [Tooltip("Value is filled in dynamically")]
    public UI.FloatTweenSettings tweenSettings;
    [SerializeField] private SerializableReactiveProperty<float> fillAmount = new(1f);
    [SerializeField] private RectMask2D rectMask;

    private Tween _fillTween;
    
    public void UpdateFillAmount(float newFillAmount, bool instant)
    {
        fillAmount.Value = Mathf.Clamp01(1 - newFillAmount);
        // Killing the old tween first keeps two tweens from writing the padding at once.
        _fillTween?.Kill();

        tweenSettings.value = fillAmount.Value;
        _fillTween = UI.TweenFloat(
            () => rectMask.padding.z / rectMask.canvasRect.width,
            z =>
            {
                var p = rectMask.padding;
                p.z = z * rectMask.canvasRect.width;
                rectMask.padding = p;
            },
            tweenSettings,
            gameObject,
            instant);
    }

}
