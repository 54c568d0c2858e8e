/*
 * Holds the layout record for one list item: its entry, index, state and bounds, whose position is
 * the item's centre, plus the pooled view currently showing it, if any. SetTarget hands this
 * record to the view, which takes its size from it, and later position changes are pushed straight
 * to that view. Size changes raise SizeChanged with the index, and ChangeState raises StateChanged
 * only when the state actually differs.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
    public class VirtualScrollItemMetaData : IDestroyable, IVirtualScrollItemMetaData
    {
        private Rect m_Bounds;

        public event Action<int> SizeChanged;
        public event Action<IVirtualScrollItemMetaData> StateChanged;
        public event Action<IVirtualScrollItemMetaData> OnTargetSet;
        public virtual IVirtualScrollItem Target { get; private set; }

        public virtual IVirtualScrollEntry Entry { get; set; }

        public void ChangeState(VirtualScrollListEnum.EScrollItemInfoState aState)
        {
            if (State == aState) return;

            State = aState;
            StateChanged.SafeInvoke(this);
        }

        public virtual Rect Bounds => m_Bounds;

        public virtual int Index { get; set; }

        public virtual VirtualScrollListEnum.EScrollItemInfoState State { get; private set; }

        public virtual void Init(Vector2 aSize, IVirtualScrollEntry aEntry, int aIndex)
        {
            Entry = aEntry;
            // Resetting the bounds also zeroes the size before UpdateSize applies the new one.
            m_Bounds = default(Rect);
            Index = aIndex;
            UpdateSize(aSize);
        }

        public void Destroy()
        {
            OnTargetSet = null;
            SizeChanged = null;

            if (Target.IsNotNull())
                Target.Destroy();

            Target = null;
            Entry = null;
        }

        public virtual void Init(IVirtualScrollEntry aEntry, int aIndex)
        {
            Entry = aEntry;
            // Unlike the other overload, this leaves the size at zero and raises no SizeChanged.
            m_Bounds = default(Rect);
            Index = aIndex;
        }

        public virtual void SetTarget(IVirtualScrollItem aTarget)
        {
            // The reference is stored even when null, which detaches any previous view. Only a
            // non-null view is sized and announced.
            Target = aTarget;

            if (Target.IsNull()) return;

            Target.UnPool(this);

            OnTargetSet.SafeInvoke(this);
        }

        public virtual void SetX(float aX)
        {
            SetPosition(aX, Bounds.position.y);
        }

        public virtual void SetY(float aY)
        {
            SetPosition(Bounds.position.x, aY);
        }

        public virtual void SetPosition(float aX, float aY)
        {
            m_Bounds.position = new Vector2(aX, aY);
            if (Target.IsNotNull())
                Target.UpdatePosition(Bounds.position);
        }

        public virtual void UpdateSize(Vector2 aSize)
        {
            m_Bounds.size = aSize;
            SizeChanged.SafeInvoke(Index);
        }

        public virtual Vector2 Size => Bounds.size;

        public virtual Vector2 Position => Bounds.position;

        public virtual float Width => Size.x;

        public virtual float HalfWidth => Width * 0.5f;

        public virtual float Height => Size.y;

        public virtual float HalfHeight => Height * 0.5f;

        /// <summary>
        /// Position is the centre, so each edge lies half a size away; e.g. x 100 and width 40 give
        /// Left 80 and Right 120.
        /// </summary>
        public virtual float Left => Bounds.position.x - HalfWidth;

        public virtual float Right => Bounds.position.x + HalfWidth;

        /// <summary>
        /// Top adds and Bottom subtracts, so y grows upward.
        /// </summary>
        public virtual float Top => Bounds.position.y + HalfHeight;

        public virtual float Bottom => Bounds.position.y - HalfHeight;

        public virtual object Data => Entry.Data;
    }
}
