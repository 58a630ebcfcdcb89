// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard, but a playing source's time runs on the engine's
// frames (real time, as audio ignores Time.timeScale, times its pitch) and it stops at its clip's end; a disabled source
// (or one on an inactive object) does not play, with a warning, as in Unity. AudioClip.Create makes
// the blank clips the host and tests use in place of the missing sound files.
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (isActiveAndEnabled) isPlaying = clip != null;
            else Debug.LogWarning($"Can not play a disabled audio source ({name})");
        }
        public void Stop() { isPlaying = false; time = 0; }

        [ModuleInitializer]
        internal static void Hook() => EngineLoop.PreLateUpdate += () =>
        {
            foreach (var s in FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.isActiveAndEnabled))
            {
                s.time += Time.unscaledDeltaTime * s.pitch;
                if (s.time >= s.clip.length) s.Stop();
            }
        };
    }
}
