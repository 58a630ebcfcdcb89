// Stand-in for Spine's Slot and SlotData (spine-csharp): the slot colour channels the scripts tween and the attachment it shows.
namespace Spine
{
    public class SlotData
    {
        public SlotData(string name, string attachmentName = null) { Name = name; AttachmentName = attachmentName; }
        public string Name { get; }
        /// <summary>The attachment shown in the setup pose (null: none).</summary>
        public string AttachmentName { get; set; }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
            Attachment = data.AttachmentName == null ? null : new Attachment(data.AttachmentName);
        }

        public SlotData Data { get; }
        public Attachment Attachment { get; set; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }
}
