/*
 * Callback that receives the new input-enabled value.
 */
namespace BelmeZa.CommonInterface.ScreenService
{
    public interface IInputEnabledNotifier
    {
        void NotifyInputEnabledChanged(bool aEnabled);
    }
}
