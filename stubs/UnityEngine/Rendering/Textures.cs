// Stand-in for UnityEngine's textures: Texture, Texture2D, RenderTexture, TextureFormat, GL.Clear and Graphics.CopyTexture.
// Nothing is drawn; a texture keeps its pixels (allocated when first written). EncodeToPNG/LoadImage round-trip them in the
// stand-in's own encoding (a "RAW0" header, width, height, then RGBA bytes), not in real PNG.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

    public partial class Texture : Object
    {
        Color[] _pixels;

        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }

        internal Color[] Pixels => _pixels ??= new Color[width * height];

        internal void Resize(int w, int h) { width = w; height = h; _pixels = null; }

        internal void Fill(Color color) { var p = Pixels; for (int i = 0; i < p.Length; i++) p[i] = color; }

        internal Color PixelAt(int x, int y) => _pixels == null || x < 0 || y < 0 || x >= width || y >= height ? default : _pixels[y * width + x];
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); format = textureFormat; }

        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) => PixelAt(x, y);

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }

        public void Apply() { }

        /// <summary>Copies the rectangle of the active RenderTexture to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++)
                SetPixel(destX + x, destY + y, src == null ? default : src.PixelAt((int)source.x + x, (int)source.y + y));
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write(new[] { (byte)'R', (byte)'A', (byte)'W', (byte)'0' });
            w.Write(width); w.Write(height);
            for (int i = 0; i < width * height; i++)
            {
                var c = PixelAt(i % width, i / width);
                w.Write(ToByte(c.r)); w.Write(ToByte(c.g)); w.Write(ToByte(c.b)); w.Write(ToByte(c.a));
            }
            return ms.ToArray();
        }

        /// <summary>Reads an image made by EncodeToPNG; the texture takes its size, as Unity's LoadImage does.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 12 || data[0] != 'R' || data[1] != 'A' || data[2] != 'W' || data[3] != '0') return false;
            using var r = new BinaryReader(new MemoryStream(data, 4, data.Length - 4));
            Resize(r.ReadInt32(), r.ReadInt32());
            var p = Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = new Color(r.ReadByte() / 255f, r.ReadByte() / 255f, r.ReadByte() / 255f, r.ReadByte() / 255f);
            return true;
        }

        static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { Resize(width, height); this.depth = depth; }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }
    }

    public static class GL
    {
        /// <summary>Clears the active RenderTexture to the colour.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.Fill(backgroundColor);
        }
    }

    public static partial class Graphics
    {
        /// <summary>Copies the pixels of src into dst (the overlapping area; element and mip levels are single here).</summary>
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
        {
            var d = dst.Pixels;
            for (int y = 0; y < Math.Min(src.height, dst.height); y++)
            for (int x = 0; x < Math.Min(src.width, dst.width); x++)
                d[y * dst.width + x] = src.PixelAt(x, y);
        }
    }
}
