/*
 * The scrollbar a list can use when its config enables one.
 */
namespace BelmeZa
{
    public interface IVirtualScrollbar
    {
        bool IsScrolling { get; }

        void SetContentSize(float aSize);
        void SetHandleValue(float aValue);
    }
}
