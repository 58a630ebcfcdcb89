using System;
using VContainer.Unity;

// Shakes the camera with the given settings (registered by MasterSceneLifetimeScope; the shaking itself belongs to the cameras).
public class CameraScreenShake : ITickable
{
    public void Shake(CameraScreenShakeSettings settings)
    {
    }

    public void Tick()
    {
    }
}

[Serializable]
public class CameraScreenShakeSettings
{
}
