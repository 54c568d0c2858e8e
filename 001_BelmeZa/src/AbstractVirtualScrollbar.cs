using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelmeZa {
    /// <summary>
    /// Base class for any scrollbar.
    /// <see cref="AbstractVirtualScrollbar"/> implements <see cref="IBeginDragHandler"/>, <see cref="IEndDragHandler"/>, <see cref="IPointerDownHandler"/>, <see cref="IPointerUpHandler"/>
    /// </summary>
    public abstract class AbstractVirtualScrollbar : UnityBehaviour, IVirtualScrollbar, IVirtualScrollListComponent, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
        /// <summary>
        /// When this flag is true, value given to the handle will by ignored once, then flag is reset after that to false.
        /// </summary>
        protected bool m_BypassNextScroll;

        /// <summary>
        /// Configuration for this instance.
        /// </summary>
        protected IVirtualScrollListConfig m_Config;

        /// <summary>
        /// A reference to the main <see cref="IScrollListViewport"/> of this instance.
        /// </summary>
        protected IScrollListViewport m_Viewport;

        /// <summary>
        /// A reference to the <see cref="IVirtualScrollListItemContainer"/> used by this instance.
        /// </summary>
        protected IVirtualScrollListItemContainer m_ItemContainer;

        /// <summary>
        /// A reference to the <see cref="IScrollBehaviour"/> used by this instance.
        /// </summary>
        protected IScrollBehaviour m_ScrollBehaviour;

        /// <summary>
        /// The total size of all items inside the scroll list.
        /// </summary>
        protected float m_ContentSize;

        /// <summary>
        /// A reference to the UnityEngine.UI Scrollbar used by this instance.
        /// </summary>
        protected Scrollbar m_ScrollBar;

        /// <summary>
        /// A reference to the <see cref="RectTransform"/> of <see cref="m_ScrollBar"/>.
        /// </summary>
        protected RectTransform m_ScrollBarTransform;

        private bool m_Enabled;

        /// <summary>
        /// Gets the height of this instance.
        /// </summary>
        protected virtual float Height {
            get { return m_ScrollBarTransform.rect.height; }
        }

        /// <summary>
        /// Gets the width of this instance.
        /// </summary>
        protected virtual float Width {
            get { return m_ScrollBarTransform.rect.width; }
        }

        /// <summary>
        /// Method called when the user starts interacting with the scroll bar.
        /// </summary>
        /// <param name="aEventData">The <see cref="PointerEventData"/> associated with the pointer event.</param>
        public virtual void OnBeginDrag(PointerEventData aEventData) {
            // Stopping the container stops any movement already in progress, so the user's drag is
            // not fought by it. The same happens in OnPointerDown, since a press may come without
            // a drag.
            IsScrolling = true;
            if (m_ItemContainer != null) {
                m_ItemContainer.StopMoving();
            }
        }

        /// <summary>
        /// Method called when the user end interactions with the scroll list.
        /// </summary>
        /// <param name="aEventData">The <see cref="PointerEventData"/> associated with the pointer event.</param>
        public virtual void OnEndDrag(PointerEventData aEventData) {
            IsScrolling = false;
        }

        /// <summary>
        /// Method called when the user start interacting with the scroll bar. (Mostly on mobile)
        /// </summary>
        /// <param name="aEventData">The <see cref="PointerEventData"/> associated with the pointer event.</param>
        public virtual void OnPointerDown(PointerEventData aEventData) {
            IsScrolling = true;
            if (m_ItemContainer != null) {
                m_ItemContainer.StopMoving();
            }
        }

        /// <summary>
        /// Method called when the user end interactions with the scroll bar. (Mostly on mobile)
        /// </summary>
        /// <param name="aEventData">The <see cref="PointerEventData"/> associated with the pointer event.</param>
        public virtual void OnPointerUp(PointerEventData aEventData) {
            IsScrolling = false;
        }

        /// <summary>
        /// Gets a value indicating whether the scroll bar is actually scrolling or not.
        /// </summary>
        public virtual bool IsScrolling { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        public bool Enabled {
            // Reads return the stored flag, which can drift from m_ScrollBar.enabled if that
            // component is switched elsewhere.
            get { return m_Enabled; }
            set {
                m_Enabled = value;
                m_ScrollBar.enabled = value;
            }
        }

        /// <summary>
        /// Initializes this instance with the given configuration.
        /// </summary>
        /// <param name="aConfig">A <see cref="IVirtualScrollListConfig"/> containing configuration you want to setup for this instance.</param>
        public virtual void Init(IVirtualScrollListConfig aConfig) {
            m_Config = aConfig;
            m_ScrollBar = GetComponent<Scrollbar>();
            // The listener is added on every call, so calling Init twice on one instance makes
            // OnScrollChanged run twice per change. OnDestroy removes one registration only.
            m_ScrollBar.onValueChanged.AddListener(OnScrollChanged);
            m_ScrollBarTransform = (RectTransform) m_ScrollBar.transform;
            m_Viewport = m_Config.ViewPort<IScrollListViewport>();
            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_ScrollBehaviour = m_Config.GetBehaviour<IScrollBehaviour>();
            // Enabled also switches the Scrollbar component, so m_ScrollBar must already be
            // fetched above. Visibility and handle size are computed once here, whatever the
            // auto-hide and auto-scale settings say.
            Enabled = true;
            UpdateVisibility();
            UpdateHandleSize();
        }

        /// <summary>
        /// Mono event called when game object is destroyed.
        /// </summary>
        protected void OnDestroy() {
            // Unity's overloaded bool test is used because the Scrollbar component may already be
            // destroyed when this runs. The listener is only removed while it is still alive.
            if (m_ScrollBar) {
                m_ScrollBar.onValueChanged.RemoveListener(OnScrollChanged);
            }
            m_ScrollBar = null;
            m_Config = null;
            m_Viewport = null;
            m_ItemContainer = null;
            m_ScrollBehaviour = null;
            m_ScrollBarTransform = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Moves the handle to a given value within 0 to 1.
        /// </summary>
        /// <param name="aValue">The location of the handle.</param>
        public virtual void SetHandleValue(float aValue) {
            // Raise the flag before assigning the value, because setting Scrollbar.value fires
            // onValueChanged synchronously and the flag makes OnScrollChanged skip that one event,
            // so moving the handle from code never feeds back into ApplyScroll and moves the
            // content a second time. It is lowered after, as an unchanged value raises no event.
            m_BypassNextScroll = true;
            m_ScrollBar.value = aValue;
            m_BypassNextScroll = false;
        }

        /// <summary>
        /// Called by the manager when the total size of the scroll list has been changed. (When item models changes)
        /// </summary>
        /// <param name="aSize">The total size of the scroll list.</param>
        public virtual void SetContentSize(float aSize) {
            m_ContentSize = aSize;
            // With the auto flags off, a change in content size leaves visibility and handle size
            // as Init left them.
            if (m_Config.AutoHideScrollbar) {
                UpdateVisibility();
            }
            if (m_Config.AutoScaleHandle) {
                UpdateHandleSize();
            }
        }

        /// <summary>
        /// Updates the visibility of the real scroll bar.
        /// </summary>
        protected abstract void UpdateVisibility();

        /// <summary>
        /// Updates the size of the scorll bar handle based on the total size of the scroll list.
        /// </summary>
        protected abstract void UpdateHandleSize();

        /// <summary>
        /// Called by the value changed event on the handle.
        /// </summary>
        /// <param name="aValue">The location of the handle.</param>
        protected virtual void OnScrollChanged(float aValue) {
            // Only the change made by SetHandleValue is skipped.
            if (m_BypassNextScroll) {
                m_BypassNextScroll = false;
                return;
            }
            ApplyScroll(aValue);
        }

        /// <summary>
        /// Move the content of the scroll list according to the value of the handle.
        /// </summary>
        /// <param name="aValue">The location of the handle.</param>
        protected abstract void ApplyScroll(float aValue);
    } // AbstractVirtualScrollbar
}
