namespace BelmeZa
{
    /// <summary>
    /// A part of a VirtualScrollList; the list calls Init on each part once it has built its config.
    /// </summary>
    public interface IVirtualScrollListComponent
    {
        void Init(IVirtualScrollListConfig aConfig);
    }
}
