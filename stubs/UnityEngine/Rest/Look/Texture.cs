// Stand-in for the game engine (no engine runs here): textures and render textures, sizes only.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        protected Texture() { }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public bool Create() { return true; }
        public void Release() { }
    }
}
