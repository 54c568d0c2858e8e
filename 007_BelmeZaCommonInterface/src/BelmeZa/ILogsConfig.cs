/*
 * Logging setup contract with a single Initialize call.
 */
namespace BelmeZa
{
    public interface ILogsConfig
    {
        void Initialize();
    }
}
