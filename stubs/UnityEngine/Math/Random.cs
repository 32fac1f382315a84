// Stand-in for UnityEngine.Random (the Unity engine is not on this machine).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // One generator for the whole game; InitState(seed) makes its sequence repeatable.
        static System.Random generator = new System.Random();

        [Serializable]
        public struct State
        {
        }

        public static void InitState(int seed) => generator = new System.Random(seed);

        // In [0, 1], both ends included.
        public static float value => (float)(generator.Next() / (double)(int.MaxValue - 1));

        // Float version: max is included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        // Int version: max is excluded; with min > max the result lies in (max, min], as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return generator.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        // A point uniformly distributed inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
