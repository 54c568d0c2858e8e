/*
 * Vertical scroll controller that limits scroll speed to the y axis and drives a scrollbar from
 * the item container. Bound changes set the scrollbar's content size to the container's full
 * height, and position changes set its handle value.
 */
using UnityEngine;

namespace BelmeZa
{
    public class VirtualScrollerControllerVertical : AbstractVirtualScrollerController
    {
        protected IVirtualScrollbar m_Scrollbar;

        public override bool IsScrolling => m_Scrollbar != null && m_Scrollbar.IsScrolling;

        public override void Init(IVirtualScrollListConfig aConfig)
        {
            base.Init(aConfig);

            m_ScrollDirection = VirtualScrollListEnum.EScrollDirection.Vertical;
            m_ScrollSpeedScaler = new Vector2(0f, m_Config.ScrollSpeed);
            m_Scrollbar = m_Config.Scrollbar<IVirtualScrollbar>();
        }

        protected new void OnDestroy()
        {
            m_Scrollbar = null;

            base.OnDestroy();
        }

        protected override void ItemContainerOnBoundChanged()
        {
            if (m_Scrollbar.IsNull())
                return;

            m_Scrollbar.SetContentSize(m_ItemContainer.MaxHeight);

            base.ItemContainerOnBoundChanged();
        }

        protected override void ItemContainerOnPositionChanged() => UpdateScrollbarHandle();

        protected virtual void UpdateScrollbarHandle()
        {
            // While the scrollbar reports it is scrolling, its handle is left alone so this update
            // does not fight that scroll.
            if (m_Scrollbar.IsNull() || IsScrolling)
                return;

            // E.g. container y 300, viewport Top 200 and MaxTop 200 give offset 300; height 1000
            // minus viewport 400 gives range 600, so the handle value is 0.5.
            var offset = m_ItemContainer.LocalPosition.y - (m_Viewport.Top - m_ItemContainer.MaxTop);
            var range = m_ItemContainer.MaxHeight - m_Viewport.Height;

            UpdateScrollbarHandle(Mathf.Clamp01(offset / range));
        }

        protected virtual void UpdateScrollbarHandle(float aValue)
        {
            if (m_Scrollbar.IsNotNull() && !IsScrolling)
                m_Scrollbar.SetHandleValue(aValue);
        }
    }
}
