using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFlashEffect : MonoBehaviour
{
    [SerializeField] private Graphic targetGraphic; // UI компонент със Graphic (Image, RawImage и др.)
    [SerializeField] private float flashDuration = 0.4f; // Общо време за мигане
    [SerializeField] private float maxAlpha = 0.5f; // Максимална прозрачност (0.5 = 50%)
    [SerializeField] private Color flashColor = Color.white; // Цвят за ефекта (обикновено бяло)

    private Coroutine flashRoutine;
    /// <summary>
    /// Captured once in Awake, so a restarted flash always fades from and back to this color.
    /// </summary>
    private Color originalColor;

    void Awake()
    {
        if (targetGraphic == null)
        {
            targetGraphic = GetComponent<Graphic>();
        }

        if (targetGraphic != null)
        {
            originalColor = targetGraphic.color;
        }
    }

    public void Flash()
    {
        // A new flash restarts the old one instead of running alongside it.
        if (flashRoutine != null)
        {
            StopCoroutine(flashRoutine);
        }
        flashRoutine = StartCoroutine(FlashRoutine());
    }

    private IEnumerator FlashRoutine()
    {
        // With flashDuration 0 both loops are skipped and the color is simply reset.
        float halfDuration = flashDuration / 2f;
        float timer = 0f;

        // Fade In (Фиксирана максимална стойност)
        while (timer < halfDuration)
        {
            timer += Time.deltaTime;
            float t = timer / halfDuration;
            // Multiplying scales RGB as well as alpha. For example, white with maxAlpha 0.5
            // becomes (0.5, 0.5, 0.5, 0.5).
            targetGraphic.color = Color.Lerp(originalColor, flashColor * maxAlpha, t);
            yield return null;
        }

        // Fade Out (от максимална стойност до началния цвят)
        timer = 0f;
        while (timer < halfDuration)
        {
            timer += Time.deltaTime;
            float t = timer / halfDuration;
            targetGraphic.color = Color.Lerp(flashColor * maxAlpha, originalColor, t);
            yield return null;
        }

        // Възстановяване на началния цвят
        targetGraphic.color = originalColor;
        flashRoutine = null;
    }
}
