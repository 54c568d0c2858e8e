namespace BelmeZa
{
    /// <summary>
    /// Scrolls the list to an entry or a place in its content.
    /// </summary>
    public interface IScrollBehaviour : IVirtualScrollListComponent
    {
        void ScrollToPercent(float aPercent);
    }
}
