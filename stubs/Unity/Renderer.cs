// Stand-in for Unity's Renderer and LineRenderer (UnityEngine), written for PeakSuite's callers.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LineAlignment
    {
        View = 0,
        TransformZ = 1
    }

    /// <summary>Draw settings kept as plain values; nothing is drawn here.</summary>
    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        private bool m_MaterialInstanced;

        public bool enabled { get; set; } = true;
        public bool forceRenderingOff { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set { m_SharedMaterial = value; m_MaterialInstanced = false; }
        }

        /// <summary>As in Unity, the first read copies the shared material into one of this renderer's own.</summary>
        public Material material
        {
            get
            {
                if (!m_MaterialInstanced && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_MaterialInstanced = true;
                }
                return m_SharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    /// <summary>Keeps its points, widths, colours and flags.</summary>
    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f));
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; } = LineAlignment.View;
        private Color m_StartColor = Color.white;
        private Color m_EndColor = Color.white;
        private Gradient m_Gradient;

        public Color startColor { get => m_StartColor; set { m_StartColor = value; m_Gradient = null; } }
        public Color endColor { get => m_EndColor; set { m_EndColor = value; m_Gradient = null; } }

        /// <summary>The gradient set last, or one made of startColor and endColor; setting it moves both to its ends.</summary>
        public Gradient colorGradient
        {
            get
            {
                if (m_Gradient != null) return m_Gradient;
                var g = new Gradient();
                g.SetKeys(
                    new[] { new GradientColorKey(startColor, 0f), new GradientColorKey(endColor, 1f) },
                    new[] { new GradientAlphaKey(startColor.a, 0f), new GradientAlphaKey(endColor.a, 1f) });
                return g;
            }
            set
            {
                m_StartColor = value.Evaluate(0f);
                m_EndColor = value.Evaluate(1f);
                m_Gradient = value;
            }
        }

        /// <summary>Growing adds points at the origin; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];

        /// <summary>Copies the first positionCount points of the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < m_Positions.Count && i < positions.Length; i++) m_Positions[i] = positions[i];
        }

        /// <summary>Copies the points into the array; returns how many.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }
    }
}
