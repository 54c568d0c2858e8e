using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Positions along the content are measured from its start (top, or left) along the list's axis.
    /// </summary>
    public class DefaultScrollBehaviour : AbstractScrollBehaviour
    {
        private bool Vertical => VirtualScrollListEnum.IsVertical(m_Config.FillDirection);

        private IScrollListViewport Viewport => m_Config.ViewPort<IScrollListViewport>();

        /// <summary>
        /// Brings the entry's top (or left) edge to the viewport's.
        /// </summary>
        public override void ScrollTo(int aIndex)
        {
            var lPosition = m_ItemContainer.LocalPosition;
            if (Vertical) lPosition.y = Viewport.Top - m_ItemList[aIndex].Top;
            else lPosition.x = Viewport.Left - m_ItemList[aIndex].Left;
            ScrollTo(lPosition);
        }

        public override void ScrollTo(float aPosition)
        {
            var lPosition = m_ItemContainer.LocalPosition;
            if (Vertical) lPosition.y = Viewport.Top - m_ItemContainer.MaxTop + aPosition;
            else lPosition.x = Viewport.Left - m_ItemContainer.MaxLeft - aPosition;
            ScrollTo(lPosition);
        }

        public override void ScrollToPercent(float aPercent)
        {
            ScrollTo(aPercent * (Vertical ? m_ItemContainer.MaxHeight - Viewport.Height : m_ItemContainer.MaxWidth - Viewport.Width));
        }
    }
}
