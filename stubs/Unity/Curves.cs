// Stand-in for Unity's AnimationCurve, Keyframe, Gradient and its keys (UnityEngine), written for PeakSuite's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only time and value are kept; Unity's Keyframe also carries in and out tangents and weights,
    /// which this stub drops.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Keys sorted by time.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private readonly Keyframe[] m_Keys;

        /// <summary>
        /// Keeps a sorted copy of the keys and nothing else; unlike Unity's AnimationCurve there is
        /// no Evaluate or keys access here.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour and alpha keys; Evaluate blends linearly between them and holds the ends.</summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                c = m_ColorKeys[m_ColorKeys.Length - 1].color;
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else
                {
                    for (int i = 1; i < m_ColorKeys.Length; i++)
                    {
                        if (time <= m_ColorKeys[i].time)
                        {
                            GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
                            c = Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
                            break;
                        }
                    }
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                alpha = m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else
                {
                    for (int i = 1; i < m_AlphaKeys.Length; i++)
                    {
                        if (time <= m_AlphaKeys[i].time)
                        {
                            GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
                            alpha = Mathf.Lerp(a.alpha, b.alpha, (time - a.time) / (b.time - a.time));
                            break;
                        }
                    }
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
