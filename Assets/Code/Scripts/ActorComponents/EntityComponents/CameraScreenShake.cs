using System;
using UnityEngine;
using VContainer.Unity;

// Shakes the main camera (registered by MasterSceneLifetimeScope): each frame of the settings' duration (game time) the camera
// is moved off its resting place by up to strength, the offset dying away linearly; then it is put back. A new shake restarts it.
public class CameraScreenShake : ITickable
{
    private CameraScreenShakeSettings settings;
    private Transform shaken;
    private Vector3 restPosition;
    private float elapsed;

    public void Shake(CameraScreenShakeSettings settings)
    {
        var camera = Camera.main;
        if (settings == null || camera == null) return;
        // Stop first puts any running shake back to its rest position. Without that, the new rest
        // position would be read from a shaken camera and the drift would stay.
        Stop();
        this.settings = settings;
        shaken = camera.transform;
        restPosition = shaken.localPosition;
        elapsed = 0;
    }

    public void Tick()
    {
        if (settings == null) return;
        elapsed += Time.deltaTime;
        if (shaken == null || elapsed >= settings.duration)
        {
            Stop();
            return;
        }

        // The offset falls off linearly. With strength 0.3 and duration 0.2, at elapsed 0.1 it
        // reaches up to 0.15 units. Z is dropped so the camera keeps its depth.
        var offset = UnityEngine.Random.insideUnitSphere * (settings.strength * (1 - elapsed / settings.duration));
        shaken.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
    }

    private void Stop()
    {
        if (shaken != null) shaken.localPosition = restPosition;
        settings = null;
        shaken = null;
    }
}

[Serializable]
public class CameraScreenShakeSettings
{
    public float duration = 0.2f;
    public float strength = 0.3f;
}
