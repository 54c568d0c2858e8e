using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Keeps the item container within its allowed positions.
    /// </summary>
    public interface IClampBehaviour : IVirtualScrollListComponent
    {
        Vector2 LowClampBounds { get; }
        Vector2 HighClampBounds { get; }

        Vector3 Clamp(Vector3 aValue);
    }
}
