namespace BelmeZa
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Base class for Mouse Wheel Controllers
    /// </summary>
    public abstract class AbstractMouseWheelController : UnityBehaviour, IMouseWheelController
    {
        #region events
        /// <summary>
        /// Holds the mouse wheel value when the virtual scroll list
        /// is scrolled using the mouse wheel
        /// </summary>
        public event Action<Vector2> Scroll;

        /// <summary>
        /// Called after the Scroll  is dispatched
        /// </summary>
        public event Action PostScroll;
        #endregion // events
        
        #region protected members
        /// <summary>
        /// The scroll list config.
        /// </summary>
        protected IVirtualScrollListConfig m_Config;
        #endregion


        #region public properties
        
        /// <summary>
        /// Gets a value that defines whether the Mouse Wheel Controller is scrolling
        /// </summary>
        public bool IsScrolling { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this IMouseWheelController is enabled instance.
        /// </summary>
        public bool Enabled { get; set; }
        #endregion // public properties

        #region Public Methods
        /// <summary>
        /// This method is called in the VirtualScrollList's Init method, do not modify
        /// </summary>
        /// <param name="aConfig">The scrolllist config.</param>
        public virtual void Init(IVirtualScrollListConfig aConfig)
        {
            // The config is kept for subclasses. Scroll events are only dispatched once Enabled is
            // set here.
            m_Config = aConfig;
            this.Enabled = true;
        }

        /// <summary>
        /// Called when the mouse wheel scrolls on Mask.
        /// </summary>
        /// <param name="aEventData">Pointer event data</param>
        public abstract void OnScroll(PointerEventData aEventData);

        /// <summary>
        /// Called when object is about to get destroyed
        /// </summary>
        protected void OnDestroy()
        {
            // Clearing the events releases their subscribers.
            PostScroll = null;
            Scroll = null;
            m_Config = null;

            base.OnDestroy();
        }

        /// <summary>
        /// When the controller is disabled, the wheel delta is dropped entirely and neither event
        /// fires.
        /// </summary>
        protected virtual void DispatchScrollEvent(Vector2 aDelta)
        {
            if (this.Enabled)
            {
                // IsScrolling reads true only while Scroll listeners are running, and is already
                // false again when PostScroll fires.
                IsScrolling = true;
                this.Scroll.SafeInvoke(aDelta);
                IsScrolling = false;
                this.PostScroll.SafeInvoke();
            }
        }
        #endregion // Public Methods
    }
}
