/*
 * Drives the container from pointer drags. OnDrag moves it directly and records a velocity.
 * OnEndDrag turns that velocity into a damped glide, which Update applies each frame until it
 * finishes or is cleared. A null m_PositionDamping means no glide; while no drag or glide is
 * running, Update reports the list as not moving every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    /// <summary>
    /// The content follows the pointer, scaled by the scroller's speed, then glides on at the last
    /// drag speed and slows down to a clamped end (DampVector2). A press or StopMoving ends the glide.
    /// </summary>
    public class MomentumDragBehaviour : AbstractDragBehaviour
    {
        /// <summary>
        /// Passed to DampVector2 as the same value on both axes.
        /// </summary>
        public float m_Deceleration = 1000f;

        protected Vector2 m_Momentum;
        protected DampVector2 m_PositionDamping;
        protected IClampBehaviour m_ClampBehaviour;

        public override void Init(IVirtualScrollListConfig aConfig)
        {
            base.Init(aConfig);
            // The clamp is looked up once, in Init.
            m_ClampBehaviour = m_Config.GetBehaviour<IClampBehaviour>();
            // A container StopMoving clears the glide, so the next Update reports the list as not
            // moving.
            m_ItemContainer.MovingStopped += StopGlide;
        }

        private void StopGlide()
        {
            m_PositionDamping = null;
        }

        protected override void OnDragBegin(PointerEventData aEventData)
        {
            if (!Enabled) return;
            m_PositionDamping = null;
            // Reset so a press released without any drag glides at zero speed.
            m_Momentum = Vector2.zero;
            IsDragging = true;
            SetIsMoving_Internal(true);
            base.OnDragBegin(aEventData);
        }

        protected override void OnDrag(PointerEventData aEventData)
        {
            if (!IsDragging) return;
            var lDelta = Vector2.Scale(aEventData.delta, m_Scroller.ScrollSpeedScaler);
            // Velocity per second: a scaled delta of 12 at a frame time of 1/60 s gives 720.
            m_Momentum = lDelta / Time.deltaTime;
            m_Scroller.ScrollTo(m_ItemContainer.LocalPosition + (Vector3)lDelta);
            base.OnDrag(aEventData);
        }

        protected override void OnEndDrag(PointerEventData aEventData)
        {
            if (!IsDragging) return;
            // Each damped position goes through the clamp behaviour before it is applied.
            m_PositionDamping = DampVector2.Start(m_Momentum, new Vector2(m_Deceleration, m_Deceleration), Time.time, m_ItemContainer.LocalPosition, a => m_ClampBehaviour.Clamp(a));
            IsDragging = false;
            base.OnEndDrag(aEventData);
        }

        protected void Update()
        {
            // During a drag, positions come only from OnDrag.
            if (IsDragging) return;
            if (m_PositionDamping == null)
            {
                SetIsMoving_Internal(false);
                return;
            }
            Vector2 lPosition;
            // Update returns true on the last step; that final position is still applied below.
            if (m_PositionDamping.Update(Time.time, out lPosition)) m_PositionDamping = null;
            // Keeps the container's own z, because the damping works in 2D.
            m_Scroller.ScrollTo(new Vector3(lPosition.x, lPosition.y, m_ItemContainer.LocalPosition.z));
        }
    }
}
