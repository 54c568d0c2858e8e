// Engine stand-in: random numbers from a seeded System.Random (fixed seed 0, so runs repeat).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random(0);

        // A new launch (EngineLoop.Reset) starts the same sequence again.
        internal static void Reset() { s_Random = new System.Random(0); }

        // Float in [0, 1], both ends included.
        public static float value { get { return (float)(s_Random.Next(0x1000001) / (double)0x1000000); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Integer in [min, max) (max excluded); min when the range is empty.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Random.Next(min, max) : s_Random.Next(max + 1, min + 1);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_Random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(s_Random.NextDouble());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_Random.NextDouble() * 2.0 - 1.0, a = s_Random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(s_Random.NextDouble(), 1.0 / 3.0); } }
    }
}
