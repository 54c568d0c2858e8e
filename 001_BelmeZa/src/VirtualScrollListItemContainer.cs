/*
 * The container is the moving parent of the shown rows. Its bounds rect is in local space, and the
 * Current edges add its local position to them. TranslateTo moves it and raises PositionChanged.
 * StopMoving only raises MovingStopped for listeners such as the drag behaviour. AddChild hooks an
 * entry so that, once a row is assigned, the row is reparented here and placed at the entry's
 * Position.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Holds the shown rows; its bounds are set by the positioning behaviour and it moves by TranslateTo.
    /// </summary>
    public class VirtualScrollListItemContainer : UnityBehaviour, IVirtualScrollListItemContainer
    {
        /// <summary>
        /// Example of the Current edges: yMax 0 with the container at y 300 gives a CurrentTop of
        /// 300.
        /// </summary>
        private Rect m_Bounds;

        public event Action BoundChanged;
        public event Action PositionChanged;
        public event Action MovingStopped;

        public Vector3 LocalPosition => transform.localPosition;
        public float MaxTop => m_Bounds.yMax;
        public float MaxBottom => m_Bounds.yMin;
        public float MaxLeft => m_Bounds.xMin;
        public float MaxRight => m_Bounds.xMax;
        public float MaxWidth => m_Bounds.width;
        public float MaxHeight => m_Bounds.height;
        public float CurrentTop => MaxTop + LocalPosition.y;
        public float CurrentBottom => MaxBottom + LocalPosition.y;
        public float CurrentLeft => MaxLeft + LocalPosition.x;
        public float CurrentRight => MaxRight + LocalPosition.x;

        public void SetBounds(Rect aBounds)
        {
            // An equal rect raises no BoundChanged.
            if (m_Bounds == aBounds) return;
            m_Bounds = aBounds;
            BoundChanged.SafeInvoke();
        }

        /// <summary>
        /// PositionChanged is raised even when the position stays, as the bounds may have changed.
        /// </summary>
        public void TranslateTo(Vector3 aPosition)
        {
            transform.localPosition = aPosition;
            PositionChanged.SafeInvoke();
        }

        public void StopMoving()
        {
            // Nothing moves here; listeners decide what stopping means.
            MovingStopped.SafeInvoke();
        }

        public void AddChild(IVirtualScrollItemMetaData aItem)
        {
            // RemoveChild must undo this, or a removed entry keeps reparenting rows here.
            aItem.OnTargetSet += OnTargetSet;
        }

        public void RemoveChild(IVirtualScrollItemMetaData aItem)
        {
            aItem.OnTargetSet -= OnTargetSet;
        }

        private void OnTargetSet(IVirtualScrollItemMetaData aItem)
        {
            // Reparenting comes before placing, so the entry's container-space Position is applied
            // under this transform.
            aItem.Target.SetParent(transform);
            aItem.Target.UpdatePosition(aItem.Position);
        }
    }
}
