// Stand-in for Unity's rendering types (UnityEngine: Sprite, Texture2D, Material, Camera, renderers, Canvas...): they hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Reads only the size, with no pixels decoded, unlike Unity: for PNG the big-endian width
        /// and height at bytes 16 and 20, and for JPEG the fields after the first SOF0 or SOF2
        /// marker. Other formats, and data under 24 bytes, give false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = ReadBigEndian(data, 16);
                height = ReadBigEndian(data, 20);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (var i = 2; i + 8 < data.Length; i++)
                {
                    if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                }
            }
            return false;
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    public class RenderTexture : Texture
    {
        // A new render texture asset is 256x256, as Unity makes it.
        private RenderTexture() : this(256, 256)
        {
        }

        private RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        private Shader()
        {
        }

        /// <summary>
        /// Returns a new shader for any name, where Unity returns null for one it can't find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        /// <summary>
        /// Ids are handed out as 1, 2, 3 and on in first-request order, with the lock guarding the
        /// shared table, so they differ from Unity's ids and from runs that ask in another order.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out var id))
                {
                    id = Ids.Count + 1;
                    Ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private Material()
        {
        }

        public Material(Shader shader)
        {
        }

        public void SetColor(int nameID, Color value)
        {
        }

        public void SetFloat(int nameID, float value)
        {
        }

        public void SetTexture(int nameID, Texture value)
        {
        }
    }

    public sealed class MaterialPropertyBlock
    {
        public void SetColor(int nameID, Color value)
        {
        }

        public void SetFloat(int nameID, float value)
        {
        }

        public void SetTexture(int nameID, Texture value)
        {
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material((Shader)null);
                }
                return _material;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public void SetPositions(Vector3[] positions)
        {
        }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        private float aspect => (float)pixelWidth / pixelHeight;
        private int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public void Render()
        {
        }

        /// <summary>
        /// Always an orthographic mapping, where Unity also handles perspective cameras: with an
        /// 800x600 screen and size 5, w is 6.67, so screen point (800,600) maps to the camera
        /// position plus (6.67, 5).
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var h = orthographicSize;
            var w = h * aspect;
            var x = (position.x / pixelWidth * 2f - 1f) * w;
            var y = (position.y / pixelHeight * 2f - 1f) * h;
            var p = transform.position;
            return new Vector3(p.x + x, p.y + y, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var h = orthographicSize;
            var w = h * aspect;
            var p = transform.position;
            var x = ((position.x - p.x) / w + 1f) * 0.5f * pixelWidth;
            var y = ((position.y - p.y) / h + 1f) * 0.5f * pixelHeight;
            return new Vector3(x, y, position.z - p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var s = WorldToScreenPoint(position);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void DrawTexture(Rect rect, Texture texture)
        {
        }

        public static void DrawTexture(Rect rect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder)
        {
        }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }

    public static class QualitySettings
    {
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
        }
    }
}
