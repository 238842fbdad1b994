// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite and Graphics.Blit (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    /// <summary>Pixels are kept on the CPU, row by row from the bottom (index = y * width + x).</summary>
    public class Texture : Object
    {
        internal Color32[] m_Pixels;

        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        internal Color32 PixelAt(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// mipChain is ignored and every format keeps one Color32 per pixel; Unity would build mip
        /// levels and store the chosen format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get; }

        /// <summary>
        /// An array of the wrong length is copied as far as both reach; Unity rejects it instead.
        /// </summary>
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        /// <summary>Nothing to upload here: the pixels already are what Blit reads.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>Copies source (a region of RenderTexture.active) into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // With no active RenderTexture this throws, where Unity reads from the screen; pixels
            // outside either texture are skipped without an error.
            RenderTexture from = RenderTexture.active;
            if (from == null) throw new InvalidOperationException("ReadPixels needs an active RenderTexture.");
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    if (sx + x >= from.width || sy + y >= from.height) continue;
                    m_Pixels[ty * width + tx] = from.PixelAt(sx + x, sy + y);
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        /// <summary>The target ReadPixels reads from.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Always a fresh texture, and release destroys it; Unity pools temporaries and reuses
        /// them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            => new RenderTexture(width, height, depthBuffer, format, readWrite);

        public static void ReleaseTemporary(RenderTexture temp) => Object.DestroyImmediate(temp);
    }

    public static class Graphics
    {
        /// <summary>Copies source into dest, scaled with nearest-pixel sampling.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // RenderTexture.active is left as it was and filterMode is ignored, unlike Unity's
            // Blit, which renders into dest.
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = source.width * x / Math.Max(1, dest.width);
                    int sy = source.height * y / Math.Max(1, dest.height);
                    dest.m_Pixels[y * dest.width + x] = source.PixelAt(sx, sy);
                }
            }
        }
    }

    /// <summary>A region of a texture, with pivot (in pixels), border and pixels per unit.</summary>
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                border = border
            };
    }
}
