// Stand-in for the game engine (no engine runs here): Graphics (the device tier; blits draw nothing) and Gizmos (draw nothing).
namespace UnityEngine.Rendering
{
    public enum GraphicsTier { Tier1 = 0, Tier3 = 2 }
}

namespace UnityEngine
{
    public static class Graphics
    {
        // A current phone; the host may set a lower tier.
        public static Rendering.GraphicsTier activeTier { get; set; } = Rendering.GraphicsTier.Tier3;

        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
