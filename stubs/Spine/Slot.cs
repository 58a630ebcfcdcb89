// Stand-in for Spine's Slot (spine-csharp): the slot colour channels the scripts tween.
namespace Spine
{
    public class Slot
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }
}
