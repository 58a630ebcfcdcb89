/*
 * Jitters a RectTransform vertically around the anchored position captured in Awake, with
 * amplitude shrinking linearly to zero over duration, then puts it back.
 */
using UnityEngine;
using System.Collections;

public class UIShake : MonoBehaviour
{
    public float duration = 0.5f; // Времетраене на Shake-а
    public float magnitude = 10f; // Интензитет на разтърсването

    private RectTransform rectTransform;
    private Vector3 originalPos;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Captured only once, so a shake cut off mid-offset by a new one still returns to this
        // position.
        originalPos = rectTransform.anchoredPosition;
    }

    public void Shake()
    {
        StopAllCoroutines(); // Спираме предишни Shake ефекти
        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine()
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            float percentComplete = elapsed / duration;
            // Example: magnitude 10 and duration 0.5 at 0.25 s elapsed give percentComplete 0.5
            // and offsets within ±5.
            float damper = magnitude * (1 - percentComplete); // Плавно намаляване

            float offsetY = Random.Range(-1f, 1f) * damper;

            rectTransform.anchoredPosition = originalPos + new Vector3(0, offsetY, 0);
            elapsed += Time.deltaTime;

            yield return null;
        }

        rectTransform.anchoredPosition = originalPos; // Връщаме обекта към началната позиция
    }
}
