using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The object that holds the rows and moves under the viewport. Max* are the content bounds in its
    /// own space, Current* the same bounds once moved by LocalPosition.
    /// </summary>
    public interface IVirtualScrollListItemContainer
    {
        event Action BoundChanged;
        event Action PositionChanged;
        event Action MovingStopped;

        Vector3 LocalPosition { get; }
        float MaxTop { get; }
        float MaxBottom { get; }
        float MaxLeft { get; }
        float MaxRight { get; }
        float MaxWidth { get; }
        float MaxHeight { get; }
        float CurrentTop { get; }
        float CurrentBottom { get; }
        float CurrentLeft { get; }
        float CurrentRight { get; }

        void SetBounds(Rect aBounds);
        void TranslateTo(Vector3 aPosition);
        void StopMoving();
        void AddChild(IVirtualScrollItemMetaData aItem);
        void RemoveChild(IVirtualScrollItemMetaData aItem);
    }
}
