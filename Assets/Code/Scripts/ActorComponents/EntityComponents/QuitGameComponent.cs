/*
 * Quits the running player; Application.Quit is ignored inside the Editor.
 */
using UnityEngine;

public class QuitGameComponent : MonoBehaviour
{
    public void QuitGame()
    {
        Application.Quit();
    }
}
