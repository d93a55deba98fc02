// Stand-in for UnityEngine (engine): Texture2D, an image with a real pixel array (row 0 at the bottom), PNG encode/decode.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Keeps pixels in a managed Color array, row 0 at the bottom, that GetPixel and SetPixel index
    /// as y * width + x. EncodeToPNG and LoadImage convert that array to and from PNG by hand,
    /// flipping rows because PNG stores the top row first, so no graphics device is involved.
    /// </summary>
    public class Texture2D : Texture
    {
        private static readonly Color s_blank = new Color(205f / 255f, 205f / 255f, 205f / 255f, 205f / 255f);

        private Color[] m_pixels;

        /// <summary>The blank 2x2 placeholder that the engine makes for an asset it does not have (Resources.Load).</summary>
        private Texture2D()
            : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
            : this(width, height, format, mipmap, false)
        {
        }

        /// <summary>
        /// mipmap and linear are ignored: there is a single pixel level and no colour space, where
        /// Unity builds a mip chain and uses linear to choose the colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.format = format;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        private void Allocate(int width, int height)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_pixels = new Color[m_width * m_height];
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = s_blank;
        }

        /// <summary>The pixel at (x, y), (0, 0) being the bottom left; coordinates are clamped.</summary>
        public Color GetPixel(int x, int y)
        {
            if (m_pixels.Length == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_width - 1);
            y = Mathf.Clamp(y, 0, m_height - 1);
            return m_pixels[y * m_width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            m_pixels[y * m_width + x] = color;
        }

        /// <summary>Nothing is uploaded anywhere: the pixels are already in place.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies the source rectangle of the screen (or RenderTexture.active) into the texture at (destX, destY).
        /// Nothing is ever drawn here, so the pixels read are opaque black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Only the source size is used, and it is not checked against Screen or the active
            // RenderTexture; Unity logs an error when the rectangle reaches outside the render
            // target.
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, Color.black);
            }
        }

        /// <summary>The pixels as an 8-bit RGBA PNG file.</summary>
        public byte[] EncodeToPNG()
        {
            int w = m_width;
            int h = m_height;
            byte[] raw = new byte[h * (w * 4 + 1)];
            int p = 0;
            for (int row = 0; row < h; row++)
            {
                int y = h - 1 - row; // PNG rows run top to bottom
                raw[p++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = m_pixels[y * w + x];
                    raw[p++] = ToByte(c.r);
                    raw[p++] = ToByte(c.g);
                    raw[p++] = ToByte(c.b);
                    raw[p++] = ToByte(c.a);
                }
            }
            MemoryStream output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(output, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        /// <summary>
        /// Replaces size and pixels with the PNG image in data (8-bit grey, RGB, palette, grey+alpha or RGBA,
        /// not interlaced). False, and the texture unchanged, for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data gives false here, while Unity's LoadImage also decodes JPG files.
            try
            {
                return DecodePng(data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool DecodePng(byte[] data)
        {
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            int w = 0, h = 0, colorType = 0, bitDepth = 0, interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (type == "IHDR")
                {
                    w = ReadInt(data, start);
                    h = ReadInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[length];
                    Array.Copy(data, start, palette, 0, length);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = new byte[length];
                    Array.Copy(data, start, paletteAlpha, 0, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + length + 4;
            }
            if (w <= 0 || h <= 0 || bitDepth != 8 || interlace != 0) return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (colorType == 3 && palette == null) return false;

            idat.Position = 0;
            MemoryStream inflated = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(inflated);
            }
            byte[] raw = inflated.ToArray();
            int stride = w * channels;
            if (raw.Length < h * (stride + 1)) return false;
            byte[] current = new byte[stride];
            byte[] previous = new byte[stride];
            Color[] pixels = new Color[w * h];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                int rowStart = row * (stride + 1) + 1;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? current[i - channels] : 0;
                    int b = previous[i];
                    int c = i >= channels ? previous[i - channels] : 0;
                    int x = raw[rowStart + i];
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) >> 1; break;
                        case 4: x += Paeth(a, b, c); break;
                    }
                    current[i] = (byte)x;
                }
                int y = h - 1 - row;
                for (int px = 0; px < w; px++)
                {
                    int o = px * channels;
                    Color color;
                    switch (colorType)
                    {
                        case 0:
                            color = new Color(current[o] / 255f, current[o] / 255f, current[o] / 255f, 1f);
                            break;
                        case 2:
                            color = new Color(current[o] / 255f, current[o + 1] / 255f, current[o + 2] / 255f, 1f);
                            break;
                        case 3:
                            int index = current[o];
                            float alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] / 255f : 1f;
                            color = new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f, alpha);
                            break;
                        case 4:
                            color = new Color(current[o] / 255f, current[o] / 255f, current[o] / 255f, current[o + 1] / 255f);
                            break;
                        default:
                            color = new Color(current[o] / 255f, current[o + 1] / 255f, current[o + 2] / 255f, current[o + 3] / 255f);
                            break;
                    }
                    pixels[y * w + px] = color;
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            m_width = w;
            m_height = h;
            m_pixels = pixels;
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            if (pb <= pc) return b;
            return c;
        }

        private static byte ToByte(float f)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteInt(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, body.Length);
            output.Write(length, 0, 4);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(body, 0, body.Length);
            uint crc = Crc(0xFFFFFFFFu, typeBytes);
            crc = Crc(crc, body) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)crc);
            output.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint crc, byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
