// Stand-in for UnityEngine.Playables.PlayableDirector: the timeline player's time, duration and play state (values kept; nothing plays here).
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public partial class PlayableDirector : Behaviour
    {
        public double time { get; set; }
        public double duration { get; set; }
        public PlayState state { get; set; }
    }
}
