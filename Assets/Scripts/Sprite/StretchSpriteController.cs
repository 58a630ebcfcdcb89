using UnityEngine;

/// <summary>
/// Stretches the sprite's height to the vertical gap between the two objects and pins its Y to
/// topObject.
/// </summary>
public class StretchSpriteController : MonoBehaviour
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
        // Изчисляваме новата височина между двата обекта
        float distance = Mathf.Abs(topObject.transform.position.y - bottomObject.transform.position.y);
        
        Vector3 position = transform.position;
        position.y = topObject.transform.position.y; // Синхронизираме Y позицията
        transform.position = position;

        // Запазваме ширината, а променяме само височината
        spriteRenderer.size = new Vector2(originalSize.x, distance);
    }
}
