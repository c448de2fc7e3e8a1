// Stand-in for Unity's Mathf and Random: float maths with Unity's meaning (Lerp clamps, angles take
// the short way round, Round goes to even) and a random source whose seed a test can set.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) => Math.Abs(f);

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        public static float Round(float f) => (float)Math.Round(f);

        public static float Floor(float f) => (float)Math.Floor(f);

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);

        public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp(t, 0f, 1f);

        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            return delta > 180f ? delta - 360f : delta;
        }

        internal static float Repeat(float t, float length)
        {
            float r = t - (float)Math.Floor(t / length) * length;
            return r >= length || r < 0f ? 0f : r;
        }
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        public static int seed
        {
            set => source = new System.Random(value);
        }

        /// <summary>
        /// Random.value is always below 1 here, so Range(float) never returns max, while Unity's
        /// Random.value and float Range can also return their upper bound.
        /// </summary>
        public static float value => (float)source.NextDouble();

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max) => max > min ? source.Next(min, max) : min;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.magnitude > 1f);
                return p;
            }
        }
    }
}
