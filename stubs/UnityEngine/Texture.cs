// The engine stand-in (UnityEngine): textures. A Texture2D keeps a real pixel array; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private byte[] m_LoadedBytes;

        // A blank placeholder for missing art (Resources.Load).
        private Texture2D() : this(0, 0, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            this.format = format;
            m_Pixels = new Color[m_Width * m_Height];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            // Coordinates out of range are always clamped in this stub, while Unity clamps or
            // repeats them according to wrapMode.
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Clamp(x, m_Width); y = Clamp(y, m_Height);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
            m_LoadedBytes = null;
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: wrong number of pixels");
            Array.Copy(colors, m_Pixels, colors.Length);
            m_LoadedBytes = null;
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: wrong number of pixels");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = colors[i];
            m_LoadedBytes = null;
        }

        public bool Resize(int width, int height)
        {
            m_Width = width; m_Height = height;
            m_Pixels = new Color[width * height];
            m_LoadedBytes = null;
            return true;
        }

        // Uploads to the graphics card in the engine: nothing to do here.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Keeps the image bytes; a PNG's size is read from its header (pixels are not decoded here).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                if (w > 0 && h > 0 && (long)w * h <= 64L * 1024 * 1024) Resize(w, h);
            }
            m_LoadedBytes = (byte[])data.Clone();
            return true;
        }

        // The loaded bytes if the pixels were not changed since, else the pixels as an RGBA PNG.
        public byte[] EncodeToPNG()
        {
            if (m_LoadedBytes != null) return (byte[])m_LoadedBytes.Clone();
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + m_Width * 4];
                for (int y = m_Height - 1; y >= 0; y--)   // PNG rows run top-down, the engine's bottom-up
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, m_Width); PutInt(ihdr, 4, m_Height);
            ihdr[8] = 8; ihdr[9] = 6;   // 8 bits, RGBA
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int Clamp(int v, int size) { return v < 0 ? 0 : (v >= size ? size - 1 : v); }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        private bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool generateMips { get; set; }

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }
    }
}
