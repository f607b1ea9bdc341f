// Stand-in for the game engine (no engine runs here): Random, the engine's global random numbers (seedable).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value => generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // min..max-1; min when they are equal; with max below min, max+1..min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return generator.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return (int)generator.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
        }
    }
}
