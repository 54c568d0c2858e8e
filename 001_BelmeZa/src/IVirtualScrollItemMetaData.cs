/*
 * The per-entry record read and written by the positioning behaviour and the item container.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Layout record of one entry: index, bounds (centred on Position), state and the row showing it.
    /// </summary>
    public interface IVirtualScrollItemMetaData
    {
        /// <summary>
        /// DefaultPositioningBehaviour ignores the int and re-lays out every entry.
        /// </summary>
        event Action<int> SizeChanged;
        event Action<IVirtualScrollItemMetaData> StateChanged;
        /// <summary>
        /// The item container handles this event by moving the new row under its transform and
        /// placing it.
        /// </summary>
        event Action<IVirtualScrollItemMetaData> OnTargetSet;

        IVirtualScrollItem Target { get; }
        IVirtualScrollEntry Entry { get; }
        /// <summary>
        /// Layout rewrites this on every pass to match the entry's list position.
        /// </summary>
        int Index { get; set; }
        VirtualScrollListEnum.EScrollItemInfoState State { get; }
        Vector2 Size { get; }
        /// <summary>
        /// Centre in container space, as set by SetPosition during Layout.
        /// </summary>
        Vector2 Position { get; }
        float Width { get; }
        float Height { get; }
        float Left { get; }
        float Right { get; }
        float Top { get; }
        float Bottom { get; }
        object Data { get; }

        void Init(Vector2 aSize, IVirtualScrollEntry aEntry, int aIndex);
        void Init(IVirtualScrollEntry aEntry, int aIndex);
        void ChangeState(VirtualScrollListEnum.EScrollItemInfoState aState);
        void SetTarget(IVirtualScrollItem aTarget);
        void SetPosition(float aX, float aY);
        void UpdateSize(Vector2 aSize);
    }
}
