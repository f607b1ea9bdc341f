// Stand-in for the game engine (no engine runs here): colour gradients with keys, evaluated as the engine does.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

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

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Pick(m_ColorKeys, time, k => k.time, k => k.color, Color.LerpUnclamped);
            c.a = Pick(m_AlphaKeys, time, k => k.time, k => k.alpha, Mathf.LerpUnclamped);
            return c;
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

        // Blend: linear between the keys around the time. Fixed: the value of the first key at or after the time.
        V Pick<K, V>(K[] keys, float t, Func<K, float> time, Func<K, V> value, Func<V, V, float, V> lerp)
        {
            if (keys.Length == 0)
                return default(V);
            for (int i = 0; i < keys.Length; i++)
            {
                if (t > time(keys[i]))
                    continue;
                if (i == 0 || m_Mode == GradientMode.Fixed)
                    return value(keys[i]);
                float t0 = time(keys[i - 1]), t1 = time(keys[i]);
                return lerp(value(keys[i - 1]), value(keys[i]), t1 > t0 ? (t - t0) / (t1 - t0) : 1f);
            }
            return value(keys[keys.Length - 1]);
        }
    }
}
