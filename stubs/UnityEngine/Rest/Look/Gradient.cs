// Stand-in for the game engine (no engine runs here): colour gradients, as stores of their keys.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity also names Blend as 0, which is the default that m_Mode holds here without a name;
    /// only Fixed is listed in this stub.
    /// </summary>
    public enum GradientMode { Fixed = 1 }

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

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode;

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        // Reading gives a copy: change the keys through the setter or SetKeys.
        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_ColorKeys.Clone(); } set { m_ColorKeys = Sorted(value, k => k.time); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); } set { m_AlphaKeys = Sorted(value, k => k.time); } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        internal Gradient Copy()
        {
            return new Gradient { m_ColorKeys = (GradientColorKey[])m_ColorKeys.Clone(), m_AlphaKeys = (GradientAlphaKey[])m_AlphaKeys.Clone(), m_Mode = m_Mode };
        }

        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            if (keys == null)
                throw new ArgumentNullException(nameof(keys));
            return keys.OrderBy(time).ToArray();
        }
    }
}
