namespace BelmeZa
{
    /// <summary>
    /// Moves the list from the pointer drags under its mask.
    /// </summary>
    public interface IDragBehaviour : IVirtualScrollListComponent
    {
    }
}
