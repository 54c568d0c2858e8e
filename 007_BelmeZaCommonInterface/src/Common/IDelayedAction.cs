/*
 * Read-only status of a deferred action: completion, error flag and a float progress value.
 */
namespace BelmeZa.CommonInterface.Common
{
    public interface IDelayedAction
    {
        bool IsCompleted { get; }
        bool ErrorFound { get; }
        float ValueProgression { get; }
    }
}
