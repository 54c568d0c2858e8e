/*
 * Relays Unity EventSystem pointer and drag callbacks to plain C# events, so other code can react
 * to input on this object without implementing the handler interfaces itself. Each handler method
 * passes its PointerEventData on unchanged to the matching event through SafeInvoke. Only the
 * three drag handlers are virtual, so a subclass can intercept drags but not the pointer
 * callbacks.
 */
using System;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    public class VirtualScrollDragInput : UnityBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
        IEventSystemHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        public event Action<PointerEventData> BeginDrag;
        public event Action<PointerEventData> Drag;
        public event Action<PointerEventData> EndDrag;
        public event Action<PointerEventData> PointerDown;
        public event Action<PointerEventData> PointerUp;
        public event Action<PointerEventData> PointerEnter;
        public event Action<PointerEventData> PointerExit;

        /// <summary>
        /// Drops every subscriber before base teardown, so the destroyed component no longer keeps
        /// listeners on other objects referenced.
        /// </summary>
        protected new void OnDestroy()
        {
            BeginDrag = null;
            Drag = null;
            EndDrag = null;
            PointerDown = null;
            PointerUp = null;
            PointerEnter = null;
            PointerExit = null;

            base.OnDestroy();
        }

        public virtual void OnBeginDrag(PointerEventData aEventData) => BeginDrag.SafeInvoke(aEventData);
        public virtual void OnDrag(PointerEventData aEventData) => Drag.SafeInvoke(aEventData);
        public virtual void OnEndDrag(PointerEventData aEventData) => EndDrag.SafeInvoke(aEventData);
        public void OnPointerDown(PointerEventData aEventData) => PointerDown.SafeInvoke(aEventData);
        public void OnPointerUp(PointerEventData aEventData) => PointerUp.SafeInvoke(aEventData);
        public void OnPointerEnter(PointerEventData aEventData) => PointerEnter.SafeInvoke(aEventData);
        public void OnPointerExit(PointerEventData aEventData) => PointerExit.SafeInvoke(aEventData);
    }
}
