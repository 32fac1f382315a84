// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Graphics.Blit (the Unity engine is not on this machine): real pixels, PNG/JPEG through SkiaSharp.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

    // Pixels are kept bottom row first, as Unity addresses them (x right, y up).
    public class Texture : Object
    {
        internal int widthValue, heightValue;
        internal Color[] pixels = new Color[0];

        public int width => widthValue;
        public int height => heightValue;

        internal void Allocate(int w, int h, Color fill)
        {
            widthValue = Math.Max(0, w); heightValue = Math.Max(0, h);
            pixels = new Color[widthValue * heightValue];
            if (fill != default) Array.Fill(pixels, fill);
        }

        // Bilinear sample at normalized coordinates, clamped at the edges (pixel centres at (i + 0.5) / size).
        internal Color Sample(float u, float v)
        {
            if (pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            float x = Mathf.Clamp(u * widthValue - 0.5f, 0f, widthValue - 1), y = Mathf.Clamp(v * heightValue - 0.5f, 0f, heightValue - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, widthValue - 1), y1 = Math.Min(y0 + 1, heightValue - 1);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(pixels[y0 * widthValue + x0], pixels[y0 * widthValue + x1], fx);
            Color top = Color.Lerp(pixels[y1 * widthValue + x0], pixels[y1 * widthValue + x1], fx);
            return Color.Lerp(bottom, top, fy);
        }
    }

    public class Texture2D : Texture
    {
        TextureFormat formatValue = TextureFormat.RGBA32;

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            formatValue = textureFormat;
            Allocate(width, height, default);
        }

        // A blank 64x64 white texture, for an address that holds no image.
        internal static Object StandInPlaceholder()
        {
            var t = new Texture2D(64, 64);
            Array.Fill(t.pixels, Color.white);
            return t;
        }

        // 8-bit formats keep bytes; RGB24 has no alpha.
        Color Store(Color c)
        {
            if (formatValue == TextureFormat.RGBAFloat) return c;
            if (formatValue == TextureFormat.RGB24) c.a = 1f;
            return ImageCodec.Quantize(c);
        }
        int Index(int x, int y) => Mod(y, heightValue) * widthValue + Mod(x, widthValue);   // coordinates repeat, as with the default wrap mode
        static int Mod(int a, int n) => n == 0 ? 0 : ((a % n) + n) % n;

        public Color GetPixel(int x, int y) => pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = Store(color); }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > widthValue || y + blockHeight > heightValue)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + widthValue + " or " + y + " + " + blockHeight + " > " + heightValue + ")");
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * widthValue + x, block, row * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
        }

        // Uploading to the graphics card: the pixels read back are already the ones set.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // New size with undefined contents (cleared here), as Unity's Resize.
        public bool Resize(int width, int height)
        {
            Allocate(width, height, default);
            return true;
        }

        // Replaces size and pixels with a PNG or JPEG image; false (texture unchanged) when the bytes are not an image.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (!ImageCodec.Decode(data, out int w, out int h, out Color[] decoded, out bool jpeg)) return false;
            widthValue = w; heightValue = h; pixels = decoded;
            formatValue = jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            return true;
        }

        public byte[] EncodeToPNG() => ImageCodec.Encode(widthValue, heightValue, pixels, false, 100);
        public byte[] EncodeToJPG(int quality = 75) => ImageCodec.Encode(widthValue, heightValue, pixels, true, Mathf.Clamp(quality, 1, 100));
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) => Allocate(width, height, default);
    }

    public static class Graphics
    {
        // Copies the source into the destination, stretched to its size. A material's shader cannot run here, so it is a plain copy too.
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (source == null || dest == null || source.pixels.Length == 0) return;
            int w = dest.width, h = dest.height;
            var result = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    result[y * w + x] = source.Sample((x + 0.5f) / w, (y + 0.5f) / h);
            dest.pixels = result;
        }
    }
}
