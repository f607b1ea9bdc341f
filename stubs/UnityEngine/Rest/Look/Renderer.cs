// Stand-in for the game engine (no engine runs here): renderers, holding their material and a property block for each material slot.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [System.NonSerialized] Material instance;
        [System.NonSerialized] Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // The first read makes this renderer's own copy of the shared material and uses it from then on.
        public Material material
        {
            get
            {
                if (m_Material != null && !ReferenceEquals(m_Material, instance))
                {
                    instance = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Material = instance;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (properties == null)
            {
                blocks.Remove(materialIndex);
                return;
            }
            var block = new MaterialPropertyBlock();
            block.store.CopyFrom(properties.store);
            blocks[materialIndex] = block;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            if (dest == null)
                throw new System.ArgumentNullException(nameof(dest));
            if (!blocks.TryGetValue(materialIndex, out MaterialPropertyBlock block))
                dest.Clear();
            else
                dest.store.CopyFrom(block.store);
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }
}
