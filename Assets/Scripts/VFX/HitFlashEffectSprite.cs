/*
 * Flashes a sprite by tweening an overlay colour from clear to hitFlashColor along a curve, then
 * clearing it. The colour is written through a MaterialPropertyBlock, so the shared material stays
 * unchanged.
 */
using DG.Tweening;
using UnityEngine;

public class HitFlashEffectSprite : MonoBehaviour
{
    [BigHeader("HitFlash")] [SerializeField]
    private Color hitFlashColor = new(1, 1, 1, 0.5f);

    [SerializeField] private float hitFlashDuration = 0.1f;
    [SerializeField] private AnimationCurve hitFlashCurve;

    private MaterialPropertyBlock materialPropertyBlock;
    private SpriteRenderer spriteRenderer;
    private Tween hitFlashTween;

    private void Awake()
    {
        materialPropertyBlock = new MaterialPropertyBlock();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void PlayHitFlash()
    {
        if (spriteRenderer == null) return;

        // The previous tween is killed without completing, so a new hit restarts the flash from
        // the start of the curve.
        hitFlashTween?.Kill(false);

        hitFlashTween = DOVirtual.Float(0f, 1f, hitFlashDuration, t =>
            {
                Color color = Color.Lerp(Color.clear, hitFlashColor, hitFlashCurve.Evaluate(t));

                materialPropertyBlock.SetColor("_OverlayColor", color);
                spriteRenderer.SetPropertyBlock(materialPropertyBlock);
            })
            .OnComplete(() =>
            {
                materialPropertyBlock
                    .SetColor("_OverlayColor", Color.clear);
                spriteRenderer.SetPropertyBlock(materialPropertyBlock);
            }).SetLink(gameObject);
    }

    private void OnDestroy()
    {
        hitFlashTween?.Kill(false);
        materialPropertyBlock.Clear();
    }
}
