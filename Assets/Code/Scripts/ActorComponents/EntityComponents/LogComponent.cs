/*
 * Sends either a given string or the serialized message to the project logger.
 */
using UnityEngine;

public class LogComponent : MonoBehaviour
{
    [SerializeField] 
    public string message;

    public void Log(string msg)
    {
        _Logger.Log(msg);
    }

    public void Log()
    {
        _Logger.Log(message);
    }
}
