// Stand-in for the game engine (no engine runs here): Sprite, an image asset known by name (nothing is drawn).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
