// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public bool useMipMap;
        public int antiAliasing = 1;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            // The depth and format arguments are dropped in this stub, while Unity's RenderTexture
            // keeps them as its depth and format properties.
            m_width = width;
            m_height = height;
        }
    }

    // Decodes nothing; Play has no picture or sound to start.
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool loop;

        public void Play()
        {
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100f;

        // In world units around the sprite's pivot, taken at its centre.
        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0f) / pixelsPerUnit); }
        }
    }

    public class Shader : Object
    {
    }

    // Holds the values set on it; nothing is drawn.
    public class Material : Object
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Shader shader;
        public int renderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                renderQueue = source.renderQueue;
                name = source.name;
                foreach (KeyValuePair<string, object> pair in source.m_values)
                {
                    m_values[pair.Key] = pair.Value;
                }
            }
        }

        // No shader asset here: the material has the properties set on it.
        public bool HasProperty(string name)
        {
            return m_values.ContainsKey(name);
        }

        public Color GetColor(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) && value is Color ? (Color)value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            m_values[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_values[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_values[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_values[name] = value;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void SetFloat(string name, float value)
        {
            m_values[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_values[name] = value;
        }
    }

    public class Renderer : Component
    {
        bool m_enabled = true;
        Material m_material;
        string m_sortingLayerName = "Default";
        int m_sortingLayerID;
        int m_sortingOrder;
        Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Unity's material getter gives the renderer its own copy of the shared material on first
        /// access; this stub returns the stored material, so changing it changes it for every
        /// holder of that instance.
        /// </summary>
        public Material material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        /// <summary>
        /// The sorting layer name and ID are stored apart in this stub; in Unity, setting either
        /// one also changes the other.
        /// </summary>
        public string sortingLayerName
        {
            get { return m_sortingLayerName; }
            set { m_sortingLayerName = value; }
        }

        public int sortingLayerID
        {
            get { return m_sortingLayerID; }
            set { m_sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }

        // The renderer keeps its own copy of the block's values.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_properties = new Dictionary<string, object>(properties.m_values);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.m_values.Clear();
            foreach (KeyValuePair<string, object> pair in m_properties)
            {
                dest.m_values[pair.Key] = pair.Value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite m_sprite;
        Color m_color = Color.white;
        Vector2 m_size = Vector2.one;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public Vector2 size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];
        float m_startWidth = 1f;
        Color m_startColor = Color.white;
        Color m_endColor = Color.white;

        public int positionCount
        {
            get { return m_positions.Length; }
            set { System.Array.Resize(ref m_positions, value); }
        }

        public float startWidth
        {
            get { return m_startWidth; }
            set { m_startWidth = value; }
        }

        public Color startColor
        {
            get { return m_startColor; }
            set { m_startColor = value; }
        }

        public Color endColor
        {
            get { return m_endColor; }
            set { m_endColor = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    public class Light : Behaviour
    {
        float m_intensity = 1f;
        Color m_color = Color.white;

        public float intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }

    // Nothing is drawn, so there is no picture to save.
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize)
        {
        }
    }
}
