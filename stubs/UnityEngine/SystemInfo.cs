// Engine stand-in: device information; each value is settable and simply kept.
using System;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
        public static string deviceModel { get; set; } = "PC";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount { get; set; } = Environment.ProcessorCount;
    }
}
