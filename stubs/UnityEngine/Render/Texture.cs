// Stand-in for Unity's textures: Texture, Texture2D (keeps pixels), RenderTexture, WebCamTexture (inert) (engine stand-in, stubs/UnityEngine).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        internal Color32[] m_Pixels;

        protected Texture() { m_Width = m_Height = 100; }

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }

        internal Color32[] Pixels
        {
            get
            {
                int n = Math.Max(0, m_Width) * Math.Max(0, m_Height);
                if (m_Pixels == null || m_Pixels.Length != n) m_Pixels = new Color32[n];
                return m_Pixels;
            }
        }

        internal void Fill(Color32 c)
        {
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = c;
        }
    }

    public sealed class Texture2D : Texture
    {
        private TextureFormat m_Format = TextureFormat.RGBA32;
        private static Texture2D s_White;

        private Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        /// <summary>
        /// mipChain is ignored in this stub, and no mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { m_Format = textureFormat; }

        public TextureFormat format => m_Format;

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null) { s_White = new Texture2D(4, 4) { name = "UnityWhite" }; s_White.Fill(new Color32(255, 255, 255, 255)); }
                return s_White;
            }
        }

        private int Index(int x, int y)
        {
            x %= m_Width; if (x < 0) x += m_Width;
            y %= m_Height; if (y < 0) y += m_Height;
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) => m_Width <= 0 || m_Height <= 0 ? default(Color) : (Color)Pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Color32 c = color;
            if (m_Format == TextureFormat.RGB24) c.a = 255;
            Pixels[y * m_Width + x] = c;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Width <= 0 || m_Height <= 0) return default(Color);
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        public Color[] GetPixels()
        {
            Color32[] p = Pixels;
            Color[] result = new Color[p.Length];
            for (int i = 0; i < p.Length; i++) result[i] = p[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
        }

        /// <summary>
        /// Does nothing here, because the pixels live only in the managed array. Unity uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // With no active render texture, Unity reads from the screen. This stub writes opaque
            // black for every covered pixel instead.
            RenderTexture src = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            Color32[] dst = Pixels;
            Color32[] from = src == null ? null : src.Pixels;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    int rx = sx + x, ry = sy + y;
                    Color32 c = from != null && rx >= 0 && ry >= 0 && rx < src.m_Width && ry < src.m_Height ? from[ry * src.m_Width + rx] : new Color32(0, 0, 0, 255);
                    if (m_Format == TextureFormat.RGB24) c.a = 255;
                    dst[dy * m_Width + dx] = c;
                }
            }
        }

        // Stand-in image format: "STXI", kind (0 = png, 1 = jpg), width, height, quality, deflated pixel bytes.
        public byte[] EncodeToPNG() => Encode(0, 100);

        public byte[] EncodeToJPG(int quality) => Encode(1, quality);

        private byte[] Encode(byte kind, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            double loss = (100 - quality) / 99.0;
            int step = kind == 0 ? 1 : 1 + (int)(254 * loss * loss);
            int channels = kind == 0 ? 4 : 3;
            Color32[] p = Pixels;
            byte[] raw = new byte[p.Length * channels];
            for (int i = 0; i < p.Length; i++)
            {
                raw[i * channels] = Quantize(p[i].r, step);
                raw[i * channels + 1] = Quantize(p[i].g, step);
                raw[i * channels + 2] = Quantize(p[i].b, step);
                if (channels == 4) raw[i * channels + 3] = p[i].a;
            }
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(new[] { (byte)'S', (byte)'T', (byte)'X', (byte)'I', kind });
            bw.Write(m_Width);
            bw.Write(m_Height);
            bw.Write(quality);
            using (var z = new DeflateStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            return ms.ToArray();
        }

        private static byte Quantize(byte v, int step) => step == 1 ? v : (byte)Math.Min(255, v / step * step + step / 2);

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// Only data in this stub's own STXI layout loads. Real PNG or JPG bytes return false,
        /// whereas Unity decodes those formats.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 17 || data[0] != 'S' || data[1] != 'T' || data[2] != 'X' || data[3] != 'I') return false;
            try
            {
                var br = new BinaryReader(new MemoryStream(data, 5, data.Length - 5));
                int w = br.ReadInt32(), h = br.ReadInt32();
                br.ReadInt32();
                int channels = data[4] == 0 ? 4 : 3;
                byte[] raw = new byte[w * h * channels];
                using (var z = new DeflateStream(new MemoryStream(data, 17, data.Length - 17), CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                    if (read < raw.Length) return false;
                }
                m_Width = w;
                m_Height = h;
                m_Format = channels == 4 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
                Color32[] p = Pixels;
                for (int i = 0; i < p.Length; i++)
                    p[i] = new Color32(raw[i * channels], raw[i * channels + 1], raw[i * channels + 2], channels == 4 ? raw[i * channels + 3] : (byte)255);
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        private RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        /// <summary>
        /// depth and format are not kept by this stub.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        /// <summary>
        /// Allocates nothing and always reports success.
        /// </summary>
        public bool Create() => true;
        public void Release() { m_Pixels = null; }

        /// <summary>
        /// Makes a new texture on every call, whereas Unity hands back pooled textures it can
        /// reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { temp?.Release(); }
    }

    public struct WebCamDevice
    {
        internal string m_Name;
        internal bool m_FrontFacing;

        public string name => m_Name;
        public bool isFrontFacing => m_FrontFacing;
    }

    public sealed class WebCamTexture : Texture
    {
        private int m_RequestedWidth, m_RequestedHeight;
        private bool m_Started;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            m_RequestedWidth = requestedWidth > 0 ? requestedWidth : 640;
            m_RequestedHeight = requestedHeight > 0 ? requestedHeight : 480;
            m_Width = m_Height = 16;
        }

        /// <summary>
        /// A fixed pair of devices, not the cameras attached to the machine as Unity lists them.
        /// </summary>
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { m_Name = "Camera 0", m_FrontFacing = false },
            new WebCamDevice { m_Name = "Camera 1", m_FrontFacing = true },
        };

        public void Play()
        {
            // Takes the requested size as the live size at once. Unity picks the nearest mode the
            // camera supports.
            if (!m_Started) { m_Started = true; m_Width = m_RequestedWidth; m_Height = m_RequestedHeight; }
        }

        /// <summary>
        /// Pause and Stop do nothing here, so the texture keeps its size and started state.
        /// </summary>
        public void Pause() { }
        public void Stop() { }
    }
}
