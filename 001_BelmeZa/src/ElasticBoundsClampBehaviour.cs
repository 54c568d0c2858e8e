using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Clamps each axis between LowClampBounds and HighClampBounds, bounds that follow the content and
    /// the viewport: content smaller than the viewport stays inside it, larger content keeps covering it.
    /// </summary>
    public class ElasticBoundsClampBehaviour : AbstractClampBehaviour
    {
        public override Vector2 LowClampBounds => new Vector2(
            m_LockX ? float.NegativeInfinity : Mathf.Min(m_Viewport.Left - m_ItemContainer.MaxLeft, m_Viewport.Right - m_ItemContainer.MaxRight),
            m_LockY ? float.NegativeInfinity : Mathf.Min(m_Viewport.Top - m_ItemContainer.MaxTop, m_Viewport.Bottom - m_ItemContainer.MaxBottom));

        public override Vector2 HighClampBounds => new Vector2(
            m_LockX ? float.PositiveInfinity : Mathf.Max(m_Viewport.Left - m_ItemContainer.MaxLeft, m_Viewport.Right - m_ItemContainer.MaxRight),
            m_LockY ? float.PositiveInfinity : Mathf.Max(m_Viewport.Top - m_ItemContainer.MaxTop, m_Viewport.Bottom - m_ItemContainer.MaxBottom));

        protected override float ClampHorizontal(float aX)
        {
            return m_LockX ? aX : Mathf.Clamp(aX, LowClampBounds.x, HighClampBounds.x);
        }

        protected override float ClampVertical(float aY)
        {
            return m_LockY ? aY : Mathf.Clamp(aY, LowClampBounds.y, HighClampBounds.y);
        }
    }
}
