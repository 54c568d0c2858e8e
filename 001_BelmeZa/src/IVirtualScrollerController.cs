using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Moves the item container, always through the clamp.
    /// </summary>
    public interface IVirtualScrollerController
    {
        Vector2 ScrollSpeedScaler { get; }

        void ScrollTo(VirtualScrollListEnum.EScrollTo aPosition);
        void ScrollTo(Vector3 aPosition);
    }
}
