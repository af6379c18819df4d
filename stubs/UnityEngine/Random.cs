// Stand-in for UnityEngine.Random (Unity engine, not rebuilt): one seedable generator, fixed seed 0 until InitState.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // 0..1 inclusive.
        public static float value => (float)(rng.Next(0x1000001) / (double)0x1000000);

        // min..max inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        // min..max-1; min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
