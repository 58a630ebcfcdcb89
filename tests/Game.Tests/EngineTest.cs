using UnityEngine;

/// <summary>Base of the tests that run the stand-in engine: each test starts from an empty world.</summary>
public abstract class EngineTest
{
    protected EngineTest() => EngineLoop.ResetWorld();

    protected static void Frames(int count = 1) => EngineLoop.RunFrames(count);

    protected static T Add<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();
}
