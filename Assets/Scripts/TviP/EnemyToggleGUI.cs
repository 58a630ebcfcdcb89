/*
 * Draws a column of six immediate-mode buttons at the right edge of the screen. Each button shows
 * one enemy's name and active state and toggles that enemy when clicked. OnGUI recomputes the
 * layout on every call, so the column stays centred when the screen resizes.
 */
using UnityEngine;

public class EnemyToggleGUI : MonoBehaviour
{
    [Header("Enemy References")]
    public GameObject enemy1;
    public GameObject enemy2;
    public GameObject enemy3;
    public GameObject enemy4;
    public GameObject enemy5;
    public GameObject enemy6;


    void OnGUI()
    {
        // Configuration
        float width = 160f;
        float height = 30f;
        float spacing = 10f;

        // We have 6 buttons
        int buttonCount = 6;

        // Calculate total height of the vertical group
        float totalHeight = buttonCount * height + (buttonCount - 1) * spacing;

        // Position group on right side, vertically centered
        float x = Screen.width - width - 10f; // 10px from right edge
        float y = (Screen.height - totalHeight) / 2f;

        // Create the buttons
        DrawEnemyButton(enemy1, x, y, width, height, 0, spacing);
        DrawEnemyButton(enemy2, x, y, width, height, 1, spacing);
        DrawEnemyButton(enemy3, x, y, width, height, 2, spacing);
        DrawEnemyButton(enemy4, x, y, width, height, 3, spacing);
        DrawEnemyButton(enemy5, x, y, width, height, 4, spacing);
        DrawEnemyButton(enemy6, x, y, width, height, 5, spacing);
    }

    void DrawEnemyButton(GameObject enemy, float x, float y, float width, float height, int index, float spacing)
    {
        string buttonText = enemy != null ? enemy.name + " [" + (enemy.activeSelf ? "ON" : "OFF") + "]" : "Missing Reference";

        // Each button is pushed down by its index times height plus spacing; the third button
        // (index 2) sits 80 pixels below y.
        Rect buttonRect = new Rect(x, y + index * (height + spacing), width, height);

        if (GUI.Button(buttonRect, buttonText))
        {
            ToggleEnemy(enemy);
        }
    }

    void ToggleEnemy(GameObject enemy)
    {
        if (enemy != null)
        {
            enemy.SetActive(!enemy.activeSelf);
        }
        else
        {
            Debug.LogWarning("Enemy reference is missing!");
        }
    }
}
