namespace BelmeZa
{
    /// <summary>
    /// The visible area, in the space the item container moves in.
    /// </summary>
    public interface IScrollListViewport
    {
        float Top { get; }
        float Bottom { get; }
        float Left { get; }
        float Right { get; }
        float Width { get; }
        float Height { get; }
    }
}
