using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Lays the entries out and decides which of them are shown.
    /// </summary>
    public interface IPositioningBehaviour : IVirtualScrollListComponent
    {
        /// <summary>
        /// For a container moved to aPosition, the position of the entry nearest the viewport centre,
        /// measured from that centre.
        /// </summary>
        Vector2 ItemPositionCloserTo(Vector2 aPosition);
    }
}
