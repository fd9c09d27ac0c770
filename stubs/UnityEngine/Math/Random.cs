// Stand-in for the Unity engine: Random (max-exclusive int range, inclusive float range). Plain behaviour, no rendering and no physics.
namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random _Generator = new System.Random();

        /// <summary>
        /// Seeds the generator, for repeatable runs.
        /// </summary>
        public static void InitState(int seed)
        {
            _Generator = new System.Random(seed);
        }

        /// <summary>
        /// A number in [0, 1], both ends included.
        /// </summary>
        public static float value { get { return _Generator.Next(0, 0x1000001) / (float)0x1000000; } }

        /// <summary>
        /// A number in [min, max], both ends included.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>
        /// A number in [min, max), max excluded (min when they are equal).
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min < max)
                return _Generator.Next(min, max);
            if (min == max)
                return min;
            return max + 1 + _Generator.Next(min - max);
        }
    }
}
