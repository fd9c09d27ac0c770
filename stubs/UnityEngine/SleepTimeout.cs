// Stand-in for the Unity engine: Screen.sleepTimeout and SleepTimeout (screen sleep), only stored. No rendering and no physics.
namespace UnityEngine
{
    public static partial class Screen
    {
        /// <summary>
        /// Screen dimming timeout in seconds, or a SleepTimeout constant; only stored.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
