/*
 * Implements ILogger with empty methods, so code holding an ILogger can switch logging off by
 * receiving this object.
 */
using System;
using UnityEngine;

public class NullLogger : ILogger
{
    public void Log(params string[] messages)
    {
    }

    public void Log(object message)
    {
    }

    public void LogWarning(params string[] messages)
    {
    }

    public void LogWarning(object message)
    {
    }

    public void LogError(params string[] messages)
    {
    }

    public void LogError(object message)
    {
    }

    public void LogException(Exception exception)
    {
    }
}
