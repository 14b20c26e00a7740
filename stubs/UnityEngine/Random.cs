// The engine stand-in (UnityEngine): the engine's random numbers, from a seeded System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object sync = new object();
        private static int currentSeed = Environment.TickCount;
        private static System.Random rng = new System.Random(currentSeed);

        // Setting the seed restarts the sequence, so the same seed gives the same numbers (as in the engine).
        public static int seed
        {
            get { lock (sync) return currentSeed; }
            set { lock (sync) { currentSeed = value; rng = new System.Random(value); } }
        }

        public static void InitState(int s) { seed = s; }

        // 0..1, both ends included.
        public static float value
        {
            get { lock (sync) return (float)(rng.Next(0, 16777217) / 16777216.0); }
        }

        // min..max, both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min..max-1 (max excluded); if max <= min, the engine answers from the other side and returns min when equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (sync)
            {
                if (max > min) return rng.Next(min, max);
                return rng.Next(max + 1, min + 1);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z);
                return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }
    }
}
