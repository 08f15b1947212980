// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture (the engine cannot run here):
// textures are plain RGBA32 pixel buffers, decoded and encoded with StbImageSharp / StbImageWriteSharp.
// Render textures hold no pixels; reading from one gives black.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGB24 }

    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[Math.Max(width, 0) * Math.Max(height, 0) * 4];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Decodes PNG or JPEG and takes the image's size; false leaves the texture unchanged.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image == null) return false;
            width = image.Width;
            height = image.Height;
            pixels = image.Data;
            return true;
        }

        // Copies the region from RenderTexture.active, which holds no pixels: the region turns black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
                    Buffer.BlockCopy(RenderTexture.black, 0, pixels, (y * width + x) * 4, 4);
        }

        public void Apply() { }

        public byte[] EncodeToJPG(int quality) =>
            Encode(s => new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality));

        public byte[] EncodeToPNG() =>
            Encode(s => new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s));

        static byte[] Encode(Action<Stream> write)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                write(stream);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        internal static readonly byte[] black = { 0, 0, 0, 255 };
        static int lastPtr;

        readonly IntPtr ptr = new IntPtr(++lastPtr);

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;

        // Stable, unique and non-zero for each render texture.
        public IntPtr GetNativeTexturePtr() => ptr;
    }
}
