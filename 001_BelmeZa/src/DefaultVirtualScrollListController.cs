namespace BelmeZa
{
    /// <summary>
    /// The list controller with the default metadata.
    /// </summary>
    public class DefaultVirtualScrollListController : AbstractVirtualScrollListController<VirtualScrollItemMetaData>
    {
    }
}
