// Stand-in for the game engine (no engine runs here): textures and render textures, which hold no pixels.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        protected Texture() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }

        public bool Create() { return true; }
        public void Release() { }
    }
}
