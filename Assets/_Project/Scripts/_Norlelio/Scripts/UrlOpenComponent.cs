/*
 * Opens the configured url through Unity when OpenUrl is invoked.
 */
using UnityEngine;

public class UrlOpenComponent : MonoBehaviour
{
    public string url;

    public void OpenUrl()
    {
        Application.OpenURL(url);
    }
}
