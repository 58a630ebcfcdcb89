/*
 * Declares the logging calls shared by the category logger and the no-op logger, so callers can
 * swap implementations.
 */
using System;

public interface ILogger
{
    void Log(params string[] messages);
    void Log(object message);
    void LogWarning(params string[] messages);
    void LogWarning(object message);
    void LogError(params string[] messages);
    void LogError(object message);
    void LogException(Exception exception);
}
