// Stand-in for the game engine (no engine runs here): materials, shader property ids and property blocks, as stores of values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static Dictionary<string, int> ids = new Dictionary<string, int>();
        static List<string> names = new List<string>();
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader() { }

        // The same name always gives the same id (until a test reset).
        public static int PropertyToID(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (!ids.TryGetValue(name, out int id))
            {
                id = names.Count;
                names.Add(name);
                ids.Add(name, id);
            }
            return id;
        }

        internal static string IdToName(int id)
        {
            if (id < 0 || id >= names.Count)
                throw new ArgumentException("Unknown shader property id " + id);
            return names[id];
        }

        // Every shader is taken as included in the build: the same name gives the same Shader.
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
                shaders.Add(name, shader = new Shader { name = name });
            return shader;
        }
    }

    // Values by property name; colours and vectors share one slot kind as in the engine.
    internal sealed class PropertyStore
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Clear() { values.Clear(); }

        public void CopyFrom(PropertyStore other)
        {
            values.Clear();
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value is Vector4[] array ? (Vector4[])array.Clone() : pair.Value;
        }

        public void Set(string name, object value) { values[name] = value; }

        public float GetFloat(string name) { return values.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        public Vector4 GetVector(string name) { return values.TryGetValue(name, out object v) && v is Vector4 x ? x : Vector4.zero; }

        public Matrix4x4 GetMatrix(string name) { return values.TryGetValue(name, out object v) && v is Matrix4x4 m ? m : Matrix4x4.identity; }

        public Texture GetTexture(string name) { return values.TryGetValue(name, out object v) ? v as Texture : null; }

        // An array keeps the length it was first set with: longer ones are cut, shorter ones keep the old tail.
        public void SetVectorArray(string name, IList<Vector4> source)
        {
            if (source == null)
                throw new ArgumentNullException("values");
            Vector4[] array = values.TryGetValue(name, out object v) && v is Vector4[] old ? (Vector4[])old.Clone() : new Vector4[source.Count];
            for (int i = 0; i < array.Length && i < source.Count; i++)
                array[i] = source[i];
            values[name] = array;
        }
    }

    public class Material : Object
    {
        internal readonly PropertyStore store = new PropertyStore();

        public Material(Shader shader) { }

        public Material(Material source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            name = source.name;
            store.CopyFrom(source.store);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null)
                throw new ArgumentNullException(nameof(mat));
            store.CopyFrom(mat.store);
        }

        public void SetColor(string name, Color value) { store.Set(name, (Vector4)value); }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IdToName(nameID), value); }
        public Color GetColor(string name) { return store.GetVector(name); }
        public Color GetColor(int nameID) { return GetColor(Shader.IdToName(nameID)); }

        public void SetFloat(string name, float value) { store.Set(name, value); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
        public float GetFloat(string name) { return store.GetFloat(name); }

        // Integers are kept as floats, as the engine's SetInt does.
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetMatrix(string name, Matrix4x4 value) { store.Set(name, value); }

        public void SetTexture(string name, Texture value) { store.Set(name, value); }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IdToName(nameID), value); }
        public Texture GetTexture(string name) { return store.GetTexture(name); }

        public void SetVectorArray(string name, Vector4[] values) { store.SetVectorArray(name, values); }
        public void SetVectorArray(int nameID, Vector4[] values) { SetVectorArray(Shader.IdToName(nameID), values); }
    }

    // Per-renderer values; a renderer keeps a copy of the block it is given.
    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyStore store = new PropertyStore();

        public void Clear() { store.Clear(); }

        public void SetMatrix(string name, Matrix4x4 value) { store.Set(name, value); }
        public Matrix4x4 GetMatrix(string name) { return store.GetMatrix(name); }
    }
}
