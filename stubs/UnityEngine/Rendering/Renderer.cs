// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer, Material and MaterialPropertyBlock: nothing is drawn, values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats;
        public Color color { get; set; } = Color.white;

        public Material(string name = "Material") { this.name = name; _floats = new Dictionary<string, float>(); }
        public Material(Shader shader) : this(shader.name) { this.shader = shader; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; _floats = new Dictionary<string, float>(source._floats); }

        public float GetFloat(string property) => _floats.TryGetValue(property, out var v) ? v : 0f;
        public void SetFloat(string property, float value) => _floats[property] = value;
        public bool HasProperty(string property) => _floats.ContainsKey(property) || property == "_Color";
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public float GetFloat(string property) => _floats.TryGetValue(property, out var v) ? v : 0f;
        public void SetFloat(string property, float value) => _floats[property] = value;
        public Color GetColor(string property) => _colors.TryGetValue(property, out var v) ? v : default;
        public void SetColor(string property, Color value) => _colors[property] = value;
        public bool isEmpty => _floats.Count == 0 && _colors.Count == 0;
        public void Clear() { _floats.Clear(); _colors.Clear(); }
        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.Clear();
            foreach (var kv in _floats) other._floats[kv.Key] = kv.Value;
            foreach (var kv in _colors) other._colors[kv.Key] = kv.Value;
        }
    }

    public class Renderer : Component
    {
        Material _shared = new Material();
        bool _instanced;
        readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => _shared; set { _shared = value; _instanced = false; _materials = null; } }
        readonly HashSet<Material> _copies = new HashSet<Material>();
        /// <summary>As Unity: this renderer's own copy of a material, named "… (Instance)"; a copy it made is kept.</summary>
        Material Own(Material m)
        {
            if (m == null || _copies.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            _copies.Add(copy);
            return copy;
        }

        /// <summary>As Unity: the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get { if (!_instanced && _shared != null) { _shared = Own(_shared); _instanced = true; } return _shared; }
            set { _shared = value; _instanced = true; _materials = null; }
        }

        Material[] _materials;
        /// <summary>All the renderer's materials (the first is material); a copy of the array, set as a whole. As Unity, a read
        /// gives the renderer its own copy of each material set that is not one already.</summary>
        public Material[] materials
        {
            get
            {
                _materials ??= new[] { material };
                for (var i = 0; i < _materials.Length; i++) _materials[i] = Own(_materials[i]);
                if (_materials.Length > 0) _shared = _materials[0];
                return (Material[])_materials.Clone();
            }
            set { _materials = (Material[])value.Clone(); _shared = value.Length > 0 ? value[0] : null; _instanced = true; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyTo(properties);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(_block);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>The drawn size (sliced or tiled draw mode); kept as set.</summary>
        public Vector2 size { get; set; }
    }
}
