using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Event = UnityEngine.Event;

namespace BelmeZa {
    /// <summary>
    /// Serves as a base for all behaviour of a <see cref="IVirtualScrollListController"/>.
    /// </summary>
    public abstract class AbstractVirtualScrollerController : UnityBehaviour, IVirtualScrollerController, IVirtualScrollListComponent {
        private static System.Collections.Generic.Dictionary<VirtualScrollListEnum.EFillDirection, VirtualScrollListEnum.EScrollTo> s_DefaultAnchorByFillDirection;

        /// <summary>
        /// Epsilon used to define if the distance to a specific point is 0
        /// </summary>
        protected const float EPSILON = 0.001f;

        /// <summary>
        /// The <see cref="IVirtualScrollListConfig"/> containing all user defined preferences of this instance.
        /// </summary>
        protected IVirtualScrollListConfig m_Config;

        #pragma warning disable
        /// <summary>
        /// A reference to the <see cref="IVirtualScrollListItemContainer"/> used by this instance.
        /// </summary>
        protected IVirtualScrollListItemContainer m_ItemContainer;

        /// <summary>
        /// A reference to the <see cref="IMouseWheelController"/> attached to this instance or <see cref="CSharpExtention#NULL"/> if not used.
        /// </summary>
        protected IMouseWheelController m_MouseWheelController;
        #pragma warning restore

        /// <summary>
        /// A reference to the behaviour that defines the clamping technique for this instance.
        /// </summary>
        protected IClampBehaviour m_ClampingBehaviour;

        /// <summary>
        /// The <see cref="VirtualScrollListEnum.EScrollDirection"/> according to the user configs.
        /// </summary>
        protected VirtualScrollListEnum.EScrollDirection m_ScrollDirection;

        /// <summary>
        /// The scroll speed multiplier by axis.
        /// </summary>
        protected Vector2 m_ScrollSpeedScaler;

        /// <summary>
        /// The current coordonate of the item container according to <see cref="m_ScrollDirection"/>.
        /// </summary>
        protected Vector3 m_ScrollToTarget;

        /// <summary>
        /// A reference to the main viewport of the scroll list.
        /// </summary>
        protected IScrollListViewport m_Viewport;

        /// <summary>
        /// A reference to the actual <see cref="IVirtualScrollListController"/> interface
        /// </summary>
        protected IVirtualScrollListController m_ScrollListController;

        /// <summary>
        /// Gets a value indicating whether the items container is scrolling or not.
        /// </summary>
        public virtual bool IsScrolling => false;

        /// <summary>
        /// The vector that defines the speed of the scroll list on each axis.
        /// </summary>
        public virtual Vector2 ScrollSpeedScaler => m_ScrollSpeedScaler;

        /// <summary>
        /// Gets the distance of the item container to the top of the scrollview.
        /// </summary>
        public virtual float DistanceFromTop => m_Viewport.Top - m_ItemContainer.CurrentTop;

        /// <summary>
        /// Gets the distance of the item container to the bottom of the scrollview.
        /// </summary>
        public virtual float DistanceFromBottom => m_ItemContainer.CurrentBottom - m_Viewport.Bottom;

        /// <summary>
        /// Gets the distance of the item container to the left of the scrollview.
        /// </summary>
        public virtual float DistanceFromLeft => m_ItemContainer.CurrentLeft - m_Viewport.Left;

        /// <summary>
        /// Gets the distance of the item container to the right of the scrollview.
        /// </summary>
        public virtual float DistanceFromRight => m_Viewport.Right - m_ItemContainer.CurrentRight;

        /// <summary>
        /// Gets the actual ScrollTo enum the item container is at. <see cref="VirtualScrollListEnum.EScrollTo.Custom"/> is used when not in derterminate scrolling position.
        /// </summary>
        public VirtualScrollListEnum.EScrollTo CurrentScrollAnchor { get; private set; }

        /// <summary>
        /// Initializes this instance with the given configuration.
        /// </summary>
        /// <param name="aConfig">A <see cref="T:BelmeZa.IVirtualScrollListConfig"/> containing configuration you want to setup for this instance.</param>
        public virtual void Init(IVirtualScrollListConfig aConfig) {
            m_Config = aConfig;

            m_Viewport = m_Config.ViewPort<IScrollListViewport>();
            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_ClampingBehaviour = m_Config.GetBehaviour<IClampBehaviour>();
            m_ScrollListController = m_Config.ScrollList<IVirtualScrollListController>();

            CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Custom;

            m_ItemContainer.BoundChanged += ItemContainerOnBoundChanged;
            m_ItemContainer.PositionChanged += ItemContainerOnPositionChanged;

            // When the mouse wheel is turned off, no controller is fetched and no scroll handler
            // is subscribed. OnDestroy then finds m_MouseWheelController null and skips
            // unsubscribing.
            if (m_Config.UseMouseWheel == false) {
                return;
            }
            m_MouseWheelController = m_Config.MouseWheelController<IMouseWheelController>();
            if (CSharpExtention.IsNotNull(m_MouseWheelController)) {
                m_MouseWheelController.Scroll += MouseWheelControllerOnScroll;
            }
        }

        /// <summary>
        /// Gets called when the total size of the items container has been changed.
        /// </summary>
        protected virtual void ItemContainerOnBoundChanged() {
            // When the bounds change, the current position is sent through ScrollTo again so it is
            // clamped to the new bounds. This also resets the anchor to Custom unless
            // RefreshAnchors finds an edge.
            ScrollTo(m_ItemContainer.LocalPosition);
        }

        /// <summary>
        /// Abstract method that gets called when the position of the items container has been changed.
        /// </summary>
        protected abstract void ItemContainerOnPositionChanged();

        /// <summary>
        /// Mono event that gets called when the attached game object is destroyed.
        /// </summary>
        protected void OnDestroy() {
            // Both subscriptions are removed before the references are cleared, so the container
            // and the wheel controller, which may live longer than this object, no longer call
            // into a destroyed instance.
            if (CSharpExtention.IsNotNull(m_ItemContainer)) {
                m_ItemContainer.BoundChanged -= ItemContainerOnBoundChanged;
                m_ItemContainer.PositionChanged -= ItemContainerOnPositionChanged;
            }
            if (CSharpExtention.IsNotNull(m_MouseWheelController)) {
                m_MouseWheelController.Scroll -= MouseWheelControllerOnScroll;
            }
            m_Config = null;
            m_Viewport = null;
            m_ItemContainer = null;
            m_ClampingBehaviour = null;
            m_ScrollListController = null;
            m_MouseWheelController = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Moves the scroll list to a specific position according to given enum.
        /// </summary>
        /// <param name="aPosition">The position to scroll to.</param>
        public virtual void ScrollTo(VirtualScrollListEnum.EScrollTo aPosition) {
            // Values other than the four edges leave tMoveTo at zero, so the container is moved to
            // the origin, clamped, and the anchor is then recomputed.
            CurrentScrollAnchor = aPosition;
            var tMoveTo = Vector3.zero;
            switch (CurrentScrollAnchor) {
                case VirtualScrollListEnum.EScrollTo.Top:
                    tMoveTo = new Vector3(0, m_Viewport.Top - m_ItemContainer.MaxTop, 0);
                    break;
                case VirtualScrollListEnum.EScrollTo.Bottom:
                    // The bottom target adds the magnitude of MaxBottom whatever its sign. For
                    // example, with Viewport.Bottom = -300 and MaxBottom = -500, the target y is
                    // 200.
                    tMoveTo = new Vector3(0, m_Viewport.Bottom + Mathf.Abs(m_ItemContainer.MaxBottom), 0);
                    break;
                case VirtualScrollListEnum.EScrollTo.Left:
                    tMoveTo = new Vector3(m_Viewport.Left - m_ItemContainer.MaxLeft, 0, 0);
                    break;
                case VirtualScrollListEnum.EScrollTo.Right:
                    tMoveTo = new Vector3(m_Viewport.Right - m_ItemContainer.MaxRight, 0, 0);
                    break;
            }
            ScrollTo_Internal(tMoveTo);
        }

        /// <summary>
        /// Moves the scroll list to a custom position.
        /// </summary>
        /// <param name="aPosition">The position to scroll to.</param>
        public virtual void ScrollTo(Vector3 aPosition) {
            CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Custom;
            ScrollTo_Internal(aPosition);
        }

        /// <summary>
        /// Handles Moving the scroll list.
        /// </summary>
        /// <param name="aPosition">The position to scroll to.</param>
        protected virtual void ScrollTo_Internal(Vector3 aPosition) {
            // Every move goes through the clamping behaviour, so the container never lands outside
            // the bounds it defines, and anchors are refreshed only after the move.
            m_ItemContainer.TranslateTo(m_ClampingBehaviour.Clamp(aPosition));
            RefreshAnchors();
        }

        /// <summary>
        /// Cheks if the items container is at one of the anchors.
        /// </summary>
        protected virtual void RefreshAnchors() {
            // An empty list has no meaningful edges, so the anchor falls back to the one that
            // matches the fill direction.
            if (m_ScrollListController.Count == 0) {
                CurrentScrollAnchor = GetDefaultScrollAnchor();
                return;
            }

            // Later checks override earlier ones, so when several edges are within EPSILON the
            // priority is Left, then Top, then Right, then Bottom. For example, content smaller
            // than the viewport that touches both top and bottom reports Top. When no edge
            // matches, the previous anchor is kept, even for a position given through
            // ScrollTo(Vector3), which set Custom just before.
            if (Math.Abs(DistanceFromBottom) < EPSILON) {
                CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Bottom;
            }
            if (Math.Abs(DistanceFromRight) < EPSILON) {
                CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Right;
            }
            if (Math.Abs(DistanceFromTop) < EPSILON) {
                CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Top;
            }
            if (Math.Abs(DistanceFromLeft) < EPSILON) {
                CurrentScrollAnchor = VirtualScrollListEnum.EScrollTo.Left;
            }
        }

        /// <summary>
        /// Gets the default scroll anchor according to the current fill direction.
        /// </summary>
        /// <returns>The default scroll anchor according to the current fill direction.</returns>
        protected VirtualScrollListEnum.EScrollTo GetDefaultScrollAnchor() {
            // The table is static and built lazily, once for all instances. Indexing throws
            // KeyNotFoundException for any fill direction not listed here.
            if (CSharpExtention.IsNull(s_DefaultAnchorByFillDirection)) {
                s_DefaultAnchorByFillDirection = new Dictionary<VirtualScrollListEnum.EFillDirection, VirtualScrollListEnum.EScrollTo>();
                s_DefaultAnchorByFillDirection.Add(VirtualScrollListEnum.EFillDirection.TopToBottom, VirtualScrollListEnum.EScrollTo.Top);
                s_DefaultAnchorByFillDirection.Add(VirtualScrollListEnum.EFillDirection.BottomToTop, VirtualScrollListEnum.EScrollTo.Bottom);
                s_DefaultAnchorByFillDirection.Add(VirtualScrollListEnum.EFillDirection.LeftToRight, VirtualScrollListEnum.EScrollTo.Left);
                s_DefaultAnchorByFillDirection.Add(VirtualScrollListEnum.EFillDirection.RightToLeft, VirtualScrollListEnum.EScrollTo.Right);
            }
            return s_DefaultAnchorByFillDirection[m_Config.FillDirection];
        }

        /// <summary>
        /// Gets called when the user scroll with the mouse wheel.
        /// </summary>
        /// <param name="aDelta">Vector2 given by scroll action. <see cref="IMouseWheelController#Scroll"/></param>
        protected virtual void MouseWheelControllerOnScroll(Vector2 aDelta) {
            // The wheel vector is added straight to the local position, with no ScrollSpeedScaler
            // applied here. The sum then goes through ScrollTo, so it is clamped and the anchor
            // resets to Custom.
            ScrollTo(m_ItemContainer.LocalPosition + (Vector3) aDelta);
        }
    }
}
