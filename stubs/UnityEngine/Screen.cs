// Engine stand-in: the screen; every value is settable and simply kept (default 1920x1080 landscape).
namespace UnityEngine
{
    public sealed class Screen
    {
        const int DEVICE_WIDTH = 1920, DEVICE_HEIGHT = 1080;

        public static int width { get; set; } = DEVICE_WIDTH;
        public static int height { get; set; } = DEVICE_HEIGHT;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// The device's own resolution again, as a new run of the engine has it.
        internal static void Reset()
        {
            SetResolution(DEVICE_WIDTH, DEVICE_HEIGHT, true);
        }
    }
}
