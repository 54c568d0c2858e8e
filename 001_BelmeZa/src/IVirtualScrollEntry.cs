namespace BelmeZa
{
    /// <summary>
    /// One entry of a list: the prefab of its row and the data the row shows.
    /// </summary>
    public interface IVirtualScrollEntry
    {
        RData RData { get; }
        object Data { get; }
    }
}
