// Stand-in for Unity's Shader and Material (UnityEngine), written for PeakSuite's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>Every shader name is "in the build" here: one Shader per name, never null.</summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>One id per property name, handed out in first-asked order.</summary>
        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name] = id;
            }
            return id;
        }
    }

    /// <summary>A shader plus a table of property values (by property id) and a render queue.</summary>
    public class Material : Object
    {
        private readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        private int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        /// <summary>A copy of source: its shader, properties and render queue.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            foreach (KeyValuePair<int, object> pair in source.m_Properties) m_Properties[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        /// <summary>-1 means the shader's own queue.</summary>
        public int renderQueue
        {
            get => m_RenderQueue;
            set => m_RenderQueue = value;
        }

        public Color color
        {
            get => GetColor(Shader.PropertyToID("_Color"));
            set => SetColor(Shader.PropertyToID("_Color"), value);
        }

        public void SetColor(int nameID, Color value) => m_Properties[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Properties[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) => m_Properties[nameID] = (float)value;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);

        private Color GetColor(int nameID) => m_Properties.TryGetValue(nameID, out object v) && v is Color c ? c : Color.white;
    }
}
