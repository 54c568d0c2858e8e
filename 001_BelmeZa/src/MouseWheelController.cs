using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    /// <summary>
    /// Sits on the mask. A wheel step moves the content by the scroll speed along the list's axis;
    /// turning the wheel down brings the later entries into view.
    /// </summary>
    public class MouseWheelController : AbstractMouseWheelController
    {
        public override void OnScroll(PointerEventData aEventData)
        {
            var lScaler = m_Config.Scroller<IVirtualScrollerController>().ScrollSpeedScaler;
            DispatchScrollEvent(new Vector2(lScaler.x * aEventData.scrollDelta.y, -lScaler.y * aEventData.scrollDelta.y));
        }
    }
}
