// Stand-in for Unity's Random (engine not on these machines): one shared System.Random behind
// Range (float: both ends inclusive; int: max exclusive) and value.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static float value
        {
            get { return (float)rng.NextDouble(); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return rng.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive)
                return maxExclusive + 1 + rng.Next(minInclusive - maxExclusive);
            return minInclusive;
        }
    }
}
