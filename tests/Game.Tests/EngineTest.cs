using UnityEngine;

/// <summary>Base of the tests that run the stand-in engine: each test starts from an empty world.</summary>
public abstract class EngineTest
{
    protected EngineTest() => EngineLoop.ResetWorld();

    protected static void Frames(int count = 1) => EngineLoop.RunFrames(count);

    /// <summary>Runs frames until the condition holds (file access takes real time), with a bound.</summary>
    protected static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++) { Frames(); System.Threading.Thread.Sleep(1); }
        Xunit.Assert.True(done());
    }

    protected static T Add<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();
}
