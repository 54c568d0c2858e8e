// Engine stand-in: options for a log message.
namespace UnityEngine
{
    public enum LogOption
    {
        None = 0,
        NoStacktrace = 1
    }
}
