/*
 * Computes scroll clamp limits for a list whose items snap to the viewport centre. A locked axis
 * is unbounded. When the content is smaller than the viewport, each bound is the offset that
 * aligns one of its edges with the matching viewport edge. When the content is larger, it may
 * overshoot its ends by paddings worked out from the first and last item sizes and
 * PaddingBetweenItems. Init must run before the bounds are read, and the paddings assume the list
 * holds at least one item.
 */
using UnityEngine;

namespace BelmeZa
{
    internal class CenterOnChildClampBehaviour : ElasticBoundsClampBehaviour
    {
        protected IVirtualScrollListController  m_ItemList = null;

        public CenterOnChildClampBehaviour() : base()
        {

        }

        public override void Init(IVirtualScrollListConfig aConfig)
        {
            base.Init(aConfig);
            m_ItemList = aConfig.ScrollList<IVirtualScrollListController>();
        }

        public override Vector2 LowClampBounds
        {
            get
            {
                var lowClampBounds = Vector2.zero;
                // A locked axis gets infinite bounds, so nothing ever clamps along it.
                if (m_LockX)
                {
                    lowClampBounds.x = float.NegativeInfinity;
                }
                else if (m_Viewport.Width > m_ItemContainer.MaxWidth)
                {
                    // With a viewport wider than the content, the low bound is the offset that
                    // lines the content's left edge up with the viewport's left edge.
                    lowClampBounds.x = m_Viewport.Left - m_ItemContainer.MaxLeft;
                }
                else
                {
                    // Otherwise the content may scroll until its right edge passes the viewport's
                    // right edge by ViewPortRightPadding.
                    lowClampBounds.x = -(m_ItemContainer.MaxRight - m_Viewport.Right) - ViewPortRightPadding;
                }

                if (m_LockY)
                {
                    lowClampBounds.y = float.NegativeInfinity;
                }
                else if (m_Viewport.Height > m_ItemContainer.MaxHeight)
                {
                    lowClampBounds.y = m_Viewport.Bottom - m_ItemContainer.MaxBottom;
                }
                else
                {
                    // The vertical axis mirrors the horizontal one: the top padding extends the
                    // low bound and the bottom padding extends the high bound.
                    lowClampBounds.y = -(m_ItemContainer.MaxTop - m_Viewport.Top) - ViewPortTopPadding;
                }

                return lowClampBounds;
            }
        }

        public override Vector2 HighClampBounds
        {
            get
            {
                var highClampBounds = Vector2.zero;
                if (m_LockX)
                {
                    highClampBounds.x = float.PositiveInfinity;
                }
                else if (m_Viewport.Width > m_ItemContainer.MaxWidth)
                {
                    highClampBounds.x = m_Viewport.Right - m_ItemContainer.MaxRight;
                }
                else
                {
                    // Counterpart of the low bound: the left edge may pass the viewport's left
                    // edge by ViewPortLeftPadding.
                    highClampBounds.x = -(m_ItemContainer.MaxLeft - m_Viewport.Left) + ViewPortLeftPadding;
                }

                if (m_LockY)
                {
                    highClampBounds.y = float.PositiveInfinity;
                }
                else if (m_Viewport.Height > m_ItemContainer.MaxHeight)
                {
                    highClampBounds.y = m_Viewport.Top - m_ItemContainer.MaxTop;
                }
                else
                {
                    highClampBounds.y = -(m_ItemContainer.MaxBottom - m_Viewport.Bottom) + ViewPortBottomPadding;
                }

                return highClampBounds;
            }
        }

        protected override Vector3 Clamp_Internal(Vector3 aValue)
        {
            // Only unlocked axes are clamped, z passes through unchanged, and ClampHorizontal and
            // ClampVertical come from the base behaviour.
            if (!m_LockX)
            {
                aValue.x = ClampHorizontal(aValue.x);
            }

            if (!m_LockY)
            {
                aValue.y = ClampVertical(aValue.y);
            }

            return aValue;
        }

        protected float ViewPortTopPadding
        {
            get
            {
                // Starts from the gap between the first item and the viewport edge when that item
                // is centred. It then subtracts one centre-to-centre step (half of each neighbour
                // plus PaddingBetweenItems) per following item while the step fits. With viewport
                // 100, items of 20 and spacing 10, the gap is 40; one step gives 40 - 30 = 10, and
                // the next step of 30 no longer fits, so the result is 10.
                var enforcedPadding = (m_Viewport.Height - m_ItemList[0].Size.y)/2f;

                for (var i = 1; i < m_ItemList.Count; i++)
                {
                    var addedPadding = ((m_ItemList[i - 1].Size.y + m_ItemList[i].Size.y) / 2) + m_Config.PaddingBetweenItems;
                    if (addedPadding > enforcedPadding) break;
                    enforcedPadding -= addedPadding;
                }

                return enforcedPadding;
            }
        }

        protected float ViewPortBottomPadding
        {
            get
            {
                var lastItemIndex = m_ItemList.Count - 1;
                // Same reduction, starting from the last item and walking towards the front of the
                // list.
                var enforcedPadding = (m_Viewport.Height - m_ItemList[lastItemIndex].Size.y) / 2f;

                for (var i = lastItemIndex - 1; i > 0; i--)
                {
                    var addedPadding = ((m_ItemList[i + 1].Size.y + m_ItemList[i].Size.y) / 2) + m_Config.PaddingBetweenItems;
                    if (addedPadding > enforcedPadding) break;
                    enforcedPadding -= addedPadding;
                }

                return enforcedPadding;
            }
        }

        protected float ViewPortLeftPadding
        {
            get
            {
                // Horizontal counterpart of the top padding, using the viewport width and item
                // widths.
                var enforcedPadding = (m_Viewport.Width - m_ItemList[0].Size.x)/2;
                for (var i = 1; i < m_ItemList.Count; i++)
                {
                    var addedPadding = ((m_ItemList[i - 1].Size.x + m_ItemList[i].Size.x) / 2) + m_Config.PaddingBetweenItems;
                    if (addedPadding > enforcedPadding) break;
                    enforcedPadding -= addedPadding;
                }

                return enforcedPadding;
            }
        }

        protected float ViewPortRightPadding
        {
            get
            {
                var lastItemIndex = m_ItemList.Count - 1;
                // Horizontal counterpart of the bottom padding, stepping back from the last item's
                // width.
                var enforcedPadding = (m_Viewport.Width - m_ItemList[lastItemIndex].Size.x)/2;

                for (var i = lastItemIndex - 1; i > 0; i--)
                {
                    var addedPadding = ((m_ItemList[i + 1].Size.x + m_ItemList[i].Size.x)/2) + m_Config.PaddingBetweenItems;
                    if (addedPadding > enforcedPadding) break;
                    enforcedPadding -= addedPadding;
                }

                return enforcedPadding;
            }
        }
    }
}
