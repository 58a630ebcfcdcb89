/*
 * Animates a light each frame with Perlin noise. Intensity and range come from the same noise
 * sample, so they rise and fall together, while Z rotation uses its own speed plus a fixed random
 * offset. Awake picks random offsets per instance for the noise time, the rotation and the audio
 * playback position, so torches do not flicker in unison.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Unity.Mathematics;

public class TorchFlicker : MonoBehaviour
{
    [Header("Components")]
    [SerializeField]
    private Light torchLight;

    [SerializeField]
    private AudioSource torchSound;

    [Header("Variables")]
    public float minIntensity = 0.8f;
    public float maxIntensity = 1.2f;

    public float minRange = 8f;
    public float maxRange = 12f;

    public float minZRotation = -0f;
    public float maxZRotation = 360f;

    public float flickerSpeed = 0.1f;
    public float flickerSpeedZ = 0.1f;

    [Header("Auto-Generated Values At Runtime")]
    public float random;
    public float randomZRotationOffset;
    private void Awake()
    {
        // Random noise offset
        random = UnityEngine.Random.Range(0f, 65535f);

        // Random rotation
        randomZRotationOffset = UnityEngine.Random.Range(0f, 360f);

        // Randomize sound time
        torchSound.time = UnityEngine.Random.Range(0f, torchSound.clip.length);
    }

    private void Update()
    {
        float time = Time.time + random;

        torchLight.intensity = SampleNoise(time, flickerSpeed, minIntensity, maxIntensity);
        torchLight.range = SampleNoise(time, flickerSpeed, minRange, maxRange);

        var eulerZ = torchLight.transform.localEulerAngles;
        // With the defaults, Z lands between the offset and the offset plus 360. Going past 360 is
        // harmless because the angle simply becomes a rotation.
        eulerZ.z = SampleNoise(time, flickerSpeedZ, minZRotation, maxZRotation) + randomZRotationOffset;
        torchLight.transform.localEulerAngles = eulerZ;
    }

    // Function to generate a Perlin noise value for the given time and speed
    private float SampleNoise(float time, float speed, float min, float max)
    {
        // Lerp clamps the noise to the 0 to 1 range and maps it into min to max. For example,
        // noise 0.5 gives an intensity of 0.8 + 0.5 × 0.4 = 1.0 with the defaults.
        float noiseValue = Mathf.PerlinNoise(time * speed, 0);
        return Mathf.Lerp(min, max, noiseValue);
    }
}
