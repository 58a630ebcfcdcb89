/*
 * Animates an Image's fill toward each new FillAmount value after a delay. Every change kills the
 * running tween and starts a new one from the current fill, so rapid changes never stack. SetLink
 * ties the tween to this GameObject's lifetime.
 */
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarFillAmountUI : MonoBehaviour
{
    public Image image;
    public SerializableReactiveProperty<float> FillAmount = new(1f);

    public float delay = .5f;
    public float fillSpeed = .5f;
    public Ease fillEase = Ease.InOutQuad;

    public Tween fillTween;

    public void Awake()
    {
        FillAmount.Subscribe(OnFillAmountChanged)
            .AddTo(this);
    }

    private void OnFillAmountChanged(float fillAmount)
    {
        fillTween?.Kill();

        fillTween = image.DOFillAmount(fillAmount, fillSpeed)
            .SetEase(fillEase)
            .SetDelay(delay)
            .SetLink(gameObject);
    }
}
