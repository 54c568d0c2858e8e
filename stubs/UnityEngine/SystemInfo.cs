// Engine stand-in: device information; each value is settable and simply kept.
namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
    }
}
