using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Scrollbar along the list's axis; its value is the part of the content scrolled past (0 at the start).
    /// </summary>
    public class VirtualScrollbar : AbstractVirtualScrollbar
    {
        private float ViewSize => VirtualScrollListEnum.IsVertical(m_Config.FillDirection) ? m_Viewport.Height : m_Viewport.Width;

        protected override void UpdateVisibility()
        {
            m_ScrollBar.gameObject.SetActive(!m_Config.AutoHideScrollbar || m_ContentSize > ViewSize);
        }

        protected override void UpdateHandleSize()
        {
            if (m_ContentSize > 0f) m_ScrollBar.size = Mathf.Clamp01(ViewSize / m_ContentSize);
        }

        protected override void ApplyScroll(float aValue)
        {
            m_ScrollBehaviour.ScrollToPercent(aValue);
        }
    }
}
