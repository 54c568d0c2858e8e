/*
 * Horizontal scroll controller that limits scroll speed to the x axis and keeps an optional
 * scrollbar in step with the item container. It sizes the scrollbar from the container's full
 * width and sets the handle from the current offset.
 */
using UnityEngine;

namespace BelmeZa
{
    public class VirtualScrollerControllerHorizontal : AbstractVirtualScrollerController
    {
        protected IVirtualScrollbar m_Scrollbar;

        public override bool IsScrolling => m_Scrollbar.IsNotNull() && m_Scrollbar.IsScrolling;

        public override void Init(IVirtualScrollListConfig aConfig)
        {
            base.Init(aConfig);

            m_ScrollDirection = VirtualScrollListEnum.EScrollDirection.Horizontal;
            m_ScrollSpeedScaler = new Vector2(m_Config.ScrollSpeed, 0f);

            // The scrollbar is fetched only when the config enables it; otherwise it stays null
            // and scrollbar updates are skipped.
            if (!m_Config.UseScrollbar) return;

            m_Scrollbar = m_Config.Scrollbar<IVirtualScrollbar>();
        }

        protected new void OnDestroy()
        {
            m_Scrollbar = null;

            base.OnDestroy();
        }

        protected override void ItemContainerOnBoundChanged()
        {
            if (m_Scrollbar.IsNull()) return;

            m_Scrollbar.SetContentSize(m_ItemContainer.MaxWidth);

            base.ItemContainerOnBoundChanged();
        }

        protected override void ItemContainerOnPositionChanged() => UpdateScrollbarHandle();


        protected virtual void UpdateScrollbarHandle()
        {
            if (m_Scrollbar.IsNull() && IsScrolling)
                return;

            // Offset is how far the content has moved past its left edge. E.g. viewport Left -200,
            // MaxLeft -500 and container x -100 give offset 400; width 1000 minus viewport 400
            // gives range 600, so the handle sits at about 0.67.
            var offset = m_Viewport.Left - m_ItemContainer.MaxLeft - m_ItemContainer.LocalPosition.x;
            var range = m_ItemContainer.MaxWidth - m_Viewport.Width;

            UpdateScrollbarHandle(Mathf.Clamp01(offset / range));
        }


        protected virtual void UpdateScrollbarHandle(float aValue)
        {
            if (m_Scrollbar.IsNotNull() && !IsScrolling)
                m_Scrollbar.SetHandleValue(aValue);
        }
    }
}
