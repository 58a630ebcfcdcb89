// Stand-in for Spine's Skeleton, Bone and BoneData (spine-csharp): the posed instance of a SkeletonData. Nothing is drawn;
// bones keep their local positions (set by animations' translate timelines or by the scripts), slots their attachment.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class BoneData
    {
        public BoneData(string name, float x = 0f, float y = 0f) { Name = name; X = x; Y = y; }
        public string Name { get; }
        /// <summary>Setup-pose local position.</summary>
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Bone
    {
        public Bone(BoneData data) { Data = data; X = data.X; Y = data.Y; }
        public BoneData Data { get; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
            Bones = data.Bones.Select(b => new Bone(b)).ToList();
            Slots = data.Slots.Select(s => new Slot(s)).ToList();
        }

        public SkeletonData Data { get; }
        public List<Bone> Bones { get; }
        public List<Slot> Slots { get; }
        /// <summary>-1 mirrors the skeleton horizontally.</summary>
        public float ScaleX { get; set; } = 1f;

        public Bone FindBone(string boneName) => Bones.FirstOrDefault(b => b.Data.Name == boneName);
        public Slot FindSlot(string slotName) => Slots.FirstOrDefault(s => s.Data.Name == slotName);
    }
}
