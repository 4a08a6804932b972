// Stand-in for Unity's Texture2D: pixels in memory, PNG/JPG decode (StbImageSharp) and encode (StbImageWriteSharp).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The mipChain argument is ignored and no mip levels are kept, whereas Unity builds a
            // mip chain when it is true.
            m_Format = textureFormat;
            Allocate(width, height);
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Stored(colors[i]);
            }
        }

        // Nothing is uploaded anywhere: the pixels are the texture.
        public void Apply()
        {
        }

        // Copies a block of the active RenderTexture, or of the screen (blank: nothing is drawn) when none is active.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            // The recalculateMipMaps argument is not used, since this stub keeps no mip levels.
            RenderTexture src = RenderTexture.active;
            int srcW = src != null ? src.width : Screen.width;
            int srcH = src != null ? src.height : Screen.height;
            int x0 = (int)source.x;
            int y0 = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x;
                    int sy = y0 + y;
                    int dx = destX + x;
                    int dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= srcW || sy >= srcH || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height)
                    {
                        continue;
                    }
                    Color c = src != null ? src.pixels[sy * srcW + sx] : new Color(0f, 0f, 0f, 1f);
                    pixels[dy * m_Width + dx] = Stored(c);
                }
            }
        }

        // Replaces size and pixels with the decoded PNG or JPG; false when the bytes are no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            // Unity loads PNG as ARGB32 and JPG as RGB24.
            m_Format = data[0] == 0x89 ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    int i = row + x * 4;
                    pixels[y * m_Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return true;
        }

        public byte[] EncodeToJPG(int quality)
        {
            MemoryStream stream = new MemoryStream();
            new ImageWriter().WriteJpg(Bytes(false), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }

        // RGB24 keeps no alpha: it reads back as 1.
        private Color Stored(Color c)
        {
            if (m_Format == TextureFormat.RGB24)
            {
                c.a = 1f;
            }
            return c;
        }

        // Top row first, as the image files store them.
        private byte[] Bytes(bool alpha)
        {
            int n = alpha ? 4 : 3;
            byte[] data = new byte[m_Width * m_Height * n];
            int i = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Color c = pixels[y * m_Width + x];
                    data[i++] = ToByte(c.r);
                    data[i++] = ToByte(c.g);
                    data[i++] = ToByte(c.b);
                    if (alpha)
                    {
                        data[i++] = ToByte(c.a);
                    }
                }
            }
            return data;
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }
    }
}
