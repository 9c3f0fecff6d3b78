// Stand-in for Unity's Random, backed by System.Random (engine stand-in, stubs/UnityEngine).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, value and float Range never return their inclusive maximum.
    /// </summary>
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static float value => (float)s_Random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return minInclusive - s_Random.Next(0, minInclusive - maxExclusive);
            return minInclusive;
        }
    }
}
