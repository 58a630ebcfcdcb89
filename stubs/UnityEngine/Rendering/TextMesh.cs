// Stand-in for UnityEngine's TextMesh (3D text, drawn by the MeshRenderer it requires), TextAlignment and Shader: nothing is
// drawn, the values are kept.
namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        /// <summary>None when added from a script, as in Unity.</summary>
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>The shader of that name (every name is found here: shaders only keep their name).</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
}
