using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The rect of the mask, the parent of the item container.
    /// </summary>
    public class VirtualScrollListViewport : UnityBehaviour, IScrollListViewport
    {
        private Rect Rect => ((RectTransform)transform).rect;

        public float Top => Rect.yMax;
        public float Bottom => Rect.yMin;
        public float Left => Rect.xMin;
        public float Right => Rect.xMax;
        public float Width => Rect.width;
        public float Height => Rect.height;
    }
}
