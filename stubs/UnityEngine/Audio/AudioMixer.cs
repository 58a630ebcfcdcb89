// Stand-in for UnityEngine.Audio.AudioMixer: an asset the master scope holds; nothing plays.
namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
    }
}
