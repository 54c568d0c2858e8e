using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    /// <summary>
    /// Turns wheel events over the mask into content moves.
    /// </summary>
    public interface IMouseWheelController : IVirtualScrollListComponent, IScrollHandler
    {
        event Action<Vector2> Scroll;
    }
}
