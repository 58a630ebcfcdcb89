using UnityEngine;

/// <summary>
/// Keeps the sprite between topObject and bottomObject, with its height equal to their vertical
/// distance.
/// </summary>
public class StretchSprite : MonoBehaviour
{
    public GameObject topObject; // Първи обект (Лампа)
    public GameObject bottomObject; // Втори обект (Време за мислене)

    private SpriteRenderer spriteRenderer;
    private Vector2 originalSize;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        originalSize = spriteRenderer.size; // Запазваме оригиналния размер
    }

    void Update()
    {
        // Фиксираме началната (горна) позиция, за да не се мести при мащабиране
        Vector3 position = transform.position;
        // This uses the size from the previous frame. For example, top at y=5 and height 2 puts
        // the center at y=4.
        position.y = topObject.transform.position.y - (spriteRenderer.size.y / 2f);
        transform.position = position;

        // Изчисляваме новата височина между двата обекта
        float distance = Mathf.Abs(topObject.transform.position.y - bottomObject.transform.position.y);

        // Запазваме ширината, а променяме само височината
        spriteRenderer.size = new Vector2(originalSize.x, distance);
    }
}
