// Stand-in helper: PNG and JPEG encoding and decoding of stand-in texture pixels through SkiaSharp (Unity's image conversion is not on this machine).
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        internal static Color Quantize(Color c) => new Color(ToByte(c.r) / 255f, ToByte(c.g) / 255f, ToByte(c.b) / 255f, ToByte(c.a) / 255f);

        // Pixels bottom row first in, image file bytes out.
        internal static byte[] Encode(int width, int height, Color[] pixels, bool jpeg, int quality)
        {
            if (width <= 0 || height <= 0) return new byte[0];
            var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    bytes[i] = ToByte(c.r); bytes[i + 1] = ToByte(c.g); bytes[i + 2] = ToByte(c.b); bytes[i + 3] = jpeg ? (byte)255 : ToByte(c.a);
                }
            using var bitmap = new SKBitmap(info);
            Marshal.Copy(bytes, 0, bitmap.GetPixels(), bytes.Length);
            using SKImage image = SKImage.FromBitmap(bitmap);
            using SKData data = image.Encode(jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality);
            return data.ToArray();
        }

        // A PNG of one colour, without building a pixel array.
        internal static byte[] EncodeFilled(int width, int height, Color fill)
        {
            using var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
            bitmap.Erase(new SKColor(ToByte(fill.r), ToByte(fill.g), ToByte(fill.b), ToByte(fill.a)));
            using SKImage image = SKImage.FromBitmap(bitmap);
            using SKData data = image.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }

        // Image file bytes in, pixels bottom row first out.
        internal static bool Decode(byte[] file, out int width, out int height, out Color[] pixels, out bool jpeg)
        {
            width = height = 0; pixels = null; jpeg = false;
            if (file == null || file.Length == 0) return false;
            using SKCodec codec = SKCodec.Create(new MemoryStream(file));
            if (codec == null) return false;
            var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            var bytes = new byte[info.BytesSize];
            GCHandle pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                SKCodecResult result = codec.GetPixels(info, pin.AddrOfPinnedObject());
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput) return false;
            }
            finally { pin.Free(); }
            width = info.Width; height = info.Height; jpeg = codec.EncodedFormat == SKEncodedImageFormat.Jpeg;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    pixels[(height - 1 - y) * width + x] = new Color(bytes[i] / 255f, bytes[i + 1] / 255f, bytes[i + 2] / 255f, bytes[i + 3] / 255f);
                }
            return true;
        }
    }
}
