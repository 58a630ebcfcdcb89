/*
 * Rocks the object around its starting rotation, adding a pitch offset on X and an optional roll
 * offset on Z, driven either by Perlin noise or by phase-shifted sine waves. Each frame it
 * advances its own clock, builds a target rotation and eases toward it. It goes through the
 * Rigidbody when one is used, so physics sees the motion, and otherwise through the transform.
 * Disabling the component or calling ResetWave returns the object to the rotation captured in
 * Awake.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class DeckWave : MonoBehaviour
{
        [Header("Wave Settings")]
        public float amplitudePitch = 2f; // sideways (X)
        public float amplitudeRoll = 3f; // forward/back (Z)
        public float frequency = 0.5f; // wave speed
        public float speed = 1f; // universal time multiplier

        public bool usePerlin = true;

        [Range(0f, 20f)]
        public float smoothSpeed = 6f; // for rotation interpolation

        [Header("Time & Smooth")]
        public bool useUnscaledTime = false;

        [Header("Apply Method")]
        public bool useRigidbody = true;
        public Rigidbody targetRigidbody;

        [Header("Axis Control")]
        public bool disableZ = false;

        /// <summary>
        /// Captured once in Awake, so the offsets stay relative to the pose at load even after the
        /// component is re-enabled.
        /// </summary>
        private Vector3 initialEuler;
        private float timeAccumulator;

        void Awake()
        {
            initialEuler = transform.eulerAngles;

            if (useRigidbody && targetRigidbody == null)
                targetRigidbody = GetComponent<Rigidbody>();
        }

        void OnEnable()
        {
            timeAccumulator = 0f;
        }

        void Update()
        {
            float delta = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // speed scales this clock, so 2 doubles both the noise and the sine rates on top of
            // frequency.
            timeAccumulator += delta * speed;

            float t = timeAccumulator;

            float pitch;
            float roll;

            if (usePerlin)
            {
                // Use different seeds for pitch and roll so they don't interfere
                float panningX = 0f;          // first seed
                float panningZ = 100f;        // second seed to create independent noise field

                // PerlinNoise returns roughly 0 to 1, and this maps it to -1 to 1 before the
                // amplitude is applied; 0.75 becomes 0.5.
                pitch = (Mathf.PerlinNoise(t * frequency + panningX, 0f) * 2f - 1f);
                roll = (Mathf.PerlinNoise(t * frequency + panningZ, 0f) * 2f - 1f);
            }
            else
            {
                // Add a delay (phase shift) for roll
                float phaseShift = 0.5f; // seconds of delay
                pitch = Mathf.Sin(t * frequency * Mathf.PI * 2f);
                // With frequency 0.5 a full cycle takes 2 seconds, so the 0.5 second shift puts
                // roll a quarter cycle ahead of pitch.
                roll = Mathf.Sin((t + phaseShift) * frequency * Mathf.PI * 2f);
            }


            float targetPitch = pitch * amplitudePitch;      // X rotation (sideways)
            float targetRoll = roll * amplitudeRoll;         // Z rotation (forward/back)

            // Disable roll by setting Z to 0 if disableZ is true
            float finalRoll = disableZ ? 0f : targetRoll;

            Vector3 targetEuler = initialEuler + new Vector3(targetPitch, 0f, finalRoll);

            // Smooth rotation (framerate-independent)
            if (useRigidbody && targetRigidbody != null)
            {
                Quaternion currentRot = targetRigidbody.rotation;
                Quaternion targetRot = Quaternion.Euler(targetEuler);
                // 1 - exp(-smoothSpeed * dt) keeps the easing independent of frame rate. With
                // smoothSpeed 6, a 1/60 s frame gives s of about 0.095, and two such frames close
                // the same share of the gap as one 1/30 s frame.
                float s = 1f - Mathf.Exp(-smoothSpeed * delta);
                Quaternion finalRot = Quaternion.Slerp(currentRot, targetRot, s);
                targetRigidbody.MoveRotation(finalRot);
            }
            else
            {
                Quaternion currentRot = transform.rotation;
                Quaternion targetRot = Quaternion.Euler(targetEuler);
                float s = 1f - Mathf.Exp(-smoothSpeed * delta);
                transform.rotation = Quaternion.Slerp(currentRot, targetRot, s);
            }
        }

        void OnDisable()
        {
            // Restore original rotation
            if (useRigidbody && targetRigidbody != null)
                targetRigidbody.MoveRotation(Quaternion.Euler(initialEuler));
            else
                transform.rotation = Quaternion.Euler(initialEuler);
        }

        public void ResetWave()
        {
            timeAccumulator = 0f;
            if (useRigidbody && targetRigidbody != null)
                targetRigidbody.MoveRotation(Quaternion.Euler(initialEuler));
            else
                transform.rotation = Quaternion.Euler(initialEuler);
        }
}
