using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A row on screen, taken from and returned to the pool.
    /// </summary>
    public interface IVirtualScrollItem : IDestroyable
    {
        Vector2 Size { get; }
        bool IsDraggable { get; }
        Transform transform { get; }
        void UpdatePosition(Vector2 aPosition);
        void Pool();
        void UnPool(IVirtualScrollItemMetaData aMetaData);
        void SetParent(Transform aParent);
    }
}
