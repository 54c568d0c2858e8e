/*
 * Makes a released drag coast to a stop on an item. The momentum left at drag end starts a
 * DampVector2, and ClampOnChild moves its predicted resting point to the nearest item position
 * when that stays within the clamp bounds.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    public class CenterOnChildDragBehaviour : MomentumDragBehaviour
    {
        public CenterOnChildDragBehaviour() : base()
        {
        }

        protected override void OnEndDrag(PointerEventData aEventData)
        {
            var deceleration = new Vector2(m_Deceleration, m_Deceleration);
            m_PositionDamping = DampVector2.Start(m_Momentum, deceleration, Time.time, m_ItemContainer.LocalPosition, ClampOnChild);
            IsDragging = false;
            DispatchDragEnd(aEventData);
        }

        private Vector2 ClampOnChild(Vector2 aCurrentTarget)
        {
            var centeredTarget = m_PositioningBehaviour.ItemPositionCloserTo(aCurrentTarget);
            var minPosition = m_ClampBehaviour.LowClampBounds;
            var maxPosition = m_ClampBehaviour.HighClampBounds;

            // The item position is negated before it is compared with the container offsets and
            // bounds.
            centeredTarget *= -1f;

            // Per axis (0 is x, 1 is y), the snapped value replaces the prediction only when both
            // lie within the bounds; Clamp runs on the result either way.
            for (int i = 0; i < 2; i++)
            {
                if (aCurrentTarget[i] < minPosition[i] || centeredTarget[i] < minPosition[i]) continue;
                if (aCurrentTarget[i] > maxPosition[i] || centeredTarget[i] > maxPosition[i]) continue;

                aCurrentTarget[i] = centeredTarget[i]; 
            }

            return m_ClampBehaviour.Clamp(aCurrentTarget);
        }
    }
}
