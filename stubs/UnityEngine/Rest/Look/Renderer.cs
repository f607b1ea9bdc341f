// Stand-in for the game engine (no engine runs here): renderers, holding their material and property block.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [System.NonSerialized] Material instance;
        [System.NonSerialized] MaterialPropertyBlock block;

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

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                block = null;
                return;
            }
            block = new MaterialPropertyBlock();
            block.store.CopyFrom(properties.store);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null)
                throw new System.ArgumentNullException(nameof(dest));
            if (block == null)
                dest.Clear();
            else
                dest.store.CopyFrom(block.store);
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }
}
