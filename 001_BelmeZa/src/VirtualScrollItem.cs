/*
 * Pooled view component for one scroll list item. UnPool binds it to a metadata record and resizes
 * its RectTransform to that record's size, Pool and Destroy drop the binding, and the record moves
 * it through UpdatePosition.
 */
using UnityEngine;

namespace BelmeZa
{
    public class VirtualScrollItem : UnityBehaviour, IDestroyable, IVirtualScrollItem
    {
        public bool m_IsDraggable = false;

        protected virtual RectTransform RectTransform => (RectTransform)transform;

        protected new void OnDestroy()
        {
            Destroy();
            base.OnDestroy();
        }

        public void Destroy()
        {
            MetaData = null;
        }

        public IVirtualScrollItemMetaData MetaData { get; private set; }

        public virtual Vector2 Size
        {
            get
            {
                var rect = RectTransform.rect;
                return new Vector2(rect.width, RectTransform.rect.height);
            }
        }

        public virtual void UpdatePosition(Vector2 aPosition)
        {
            // The Vector2 widens to a Vector3 with z zero, so depth is reset on each move.
            transform.localPosition = aPosition;
        }

        public virtual bool IsDraggable => m_IsDraggable;

        public virtual void Pool()
        {
            MetaData = null;
        }

        public virtual void UnPool(IVirtualScrollItemMetaData aMetaData)
        {
            MetaData = aMetaData;
            RectTransform.sizeDelta = aMetaData.Size;
        }

        public virtual void SetParent(Transform aParent)
        {
            // Passing false keeps the local position and size, so the item is not shifted to
            // preserve its old world position.
            transform.SetParent(aParent, false);
        }

        Transform IVirtualScrollItem.transform => transform;
    }
}
