using System;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public interface ILevelTimeTracker
{
}

/// <summary>Adds the time played in the level (game time: not while paused) to the current save's play time.</summary>
public class LevelTimeTracker : ILevelTimeTracker, IStartable, ITickable, IDisposable
{
    [Inject] public Func<SaveData> SaveDataFactory;

    private SaveData saveData;

    /// <summary>
    /// The save is fetched once. Every tick adds to that same object.
    /// </summary>
    public void Start() => saveData = SaveDataFactory();

    /// <summary>
    /// Time.deltaTime is scaled, so with timeScale at 0 nothing is added.
    /// </summary>
    public void Tick() => saveData.playTimeSeconds += Time.deltaTime;

    public void Dispose() => saveData = null;
}
