namespace BelmeZa
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Base class for DragBehaviours
    /// </summary>
    public abstract class AbstractDragBehaviour : AbstractScrolllistBehaviour, IDragBehaviour
    {
        #region events
        /// <summary>
        /// Relayed from every VirtualScrollDragInput under the mask, and from item renderers that
        /// are draggable.
        /// </summary>
        public event Action<PointerEventData> DragBegin;

        public event Action<PointerEventData> Drag;

        public event Action<PointerEventData> DragEnd;

        public event Action<PointerEventData> PointerDown;

        public event Action<PointerEventData> PointerUp;

        public event Action<PointerEventData> PointerEnter;

        public event Action<PointerEventData> PointerExit;

        /// <summary>
        /// Kept for existing subscribers; nothing in this class raises it.
        /// </summary>
        [System.Obsolete("Renamed to 'DragEnd'")]
        public event Action Released;

        /// <summary>
        /// Raised only when IsMoving actually changes value, through SetIsMoving_Internal.
        /// </summary>
        public event Action<bool> IsMovingChanged;
        #endregion // events

        #region public properties
        /// <summary>
        /// Gets a value indicating whether the item is currently being moved 
        /// or is affected by inertia
        /// </summary>
        public bool IsMoving { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this IDragBehaviour is enabled 
        /// to respond to user input.
        /// </summary>
        public virtual bool Enabled { get; set; }
        #endregion // public properties

        #region protected members
        /// <summary>
        /// VirtualScrollList member cache.
        /// </summary>
        protected IVirtualScrollListController m_ScrollList;

        /// <summary>
        /// ScrollBehaviour member cache.
        /// </summary>
        protected IScrollBehaviour m_ScrollBehaviour;

        /// <summary>
        /// ItemContainer member cache.
        /// </summary>
        protected IVirtualScrollListItemContainer m_ItemContainer;

        /// <summary>
        /// Scroller member cache.
        /// </summary>
        protected IVirtualScrollerController m_Scroller;

        /// <summary>
        /// Positioning Behavior member cache.
        /// </summary>
        protected IPositioningBehaviour m_PositioningBehaviour;
        #endregion // protected members

        #region protected properties
        /// <summary>
        /// Virtual so that subclasses can track drag state their own way.
        /// </summary>
        protected virtual bool IsDragging { get; set; }
        #endregion // protected properties

        #region Public Methods

        /// <summary>
        /// This method is called in VirtualScrollList's Init method, do not modify
        /// </summary>
        /// <param name="aConfig">The scrolllist config.</param>
        public override void Init(IVirtualScrollListConfig aConfig)
        {
            // Must run first, because the lookups below read m_Config.
            base.Init(aConfig);

            m_ScrollList = m_Config.ScrollList<IVirtualScrollListController>();
            m_ScrollBehaviour = m_Config.GetBehaviour<IScrollBehaviour>();
            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_Scroller = m_Config.Scroller<IVirtualScrollerController>();
            m_PositioningBehaviour = m_Config.GetBehaviour<IPositioningBehaviour>();

            // Each renderer created later gets its drag input wired or unwired in
            // RendererInstanciated.
            m_ScrollList.RendererInstanciated += RendererInstanciated;

            VirtualScrollDragInput[] i_Inputs;
            
            // Hooks up the drag inputs that already exist under the mask when Init runs. Inputs
            // added afterwards are not picked up here.
            i_Inputs = m_Config.Mask.GetComponentsInChildren<VirtualScrollDragInput>();
            for (int i = 0; i < i_Inputs.Length; i++)
            {
                VirtualScrollDragInput i_Input = i_Inputs[i];

                i_Input.BeginDrag += OnDragBegin;
                i_Input.Drag += OnDrag;
                i_Input.EndDrag += OnEndDrag;
                i_Input.PointerDown += this.OnPointerDown;
                i_Input.PointerUp += this.OnPointerUp;
                i_Input.PointerEnter += this.OnPointerEnter;
                i_Input.PointerExit += this.OnPointerExit;
            }

            // Enabled starts out true only once Init has completed.
            this.Enabled = true;
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Called when object is about to get Destroyed
        /// </summary>
        protected void OnDestroy()
        {
            // m_ScrollList is null if Init never ran, so it is checked before unsubscribing.
            if (m_ScrollList.IsNotNull())
            {
                m_ScrollList.RendererInstanciated -= RendererInstanciated;
            }

            // Clearing the events releases subscribers so they are not kept alive by this
            // destroyed object.
            DragBegin = null;
            Drag = null;
            DragEnd = null;
            PointerDown = null;
            PointerUp = null;
            PointerEnter = null;
            PointerExit = null;

            // cache
            m_ScrollList = null;
            m_ScrollBehaviour = null;
            m_ItemContainer = null;
            m_Scroller = null;

            IsMovingChanged = null;

            // Unsubscribes from the same set of inputs Init subscribed to, as long as the config
            // and mask are still there.
            if (m_Config.IsNotNull() && m_Config.Mask.IsNotNull())
            {
                VirtualScrollDragInput[] i_Inputs;
            
                i_Inputs = m_Config.Mask.GetComponentsInChildren<VirtualScrollDragInput>();
                for (int i = 0; i < i_Inputs.Length; i++)
                {
                    VirtualScrollDragInput i_Input = i_Inputs[i];

                    i_Input.BeginDrag -= OnDragBegin;
                    i_Input.Drag -= OnDrag;
                    i_Input.EndDrag -= OnEndDrag;
                    i_Input.PointerDown -= this.OnPointerDown;
                    i_Input.PointerUp -= this.OnPointerUp;
                    i_Input.PointerEnter -= this.OnPointerEnter;
                    i_Input.PointerExit -= this.OnPointerExit;
                }
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Setup drag events as they are instanciated
        /// </summary>
        /// <param name="aGameObject">The created gameobject</param>
        protected virtual void RendererInstanciated(GameObject aGameObject)
        {
            // This may be null. It is created below only when the item is draggable.
            VirtualScrollDragInput lDragInput = aGameObject.GetComponent<VirtualScrollDragInput>();
            // The item component is cast without a null check, so every instantiated renderer must
            // carry an IVirtualScrollItem.
            IVirtualScrollItem lItem = (IVirtualScrollItem)aGameObject.GetComponent(typeof(IVirtualScrollItem));

            // Renderers are reused, so an item that becomes draggable is wired here and one that
            // stops being draggable is unwired in the else branch.
            if (lItem.IsDraggable)
            {
                // A draggable item with no input component gets one added here.
                if (lDragInput.IsNull())
                {
                    lDragInput = aGameObject.AddComponent<VirtualScrollDragInput>();
                }

                lDragInput.BeginDrag += OnDragBegin;
                lDragInput.Drag += OnDrag;
                lDragInput.EndDrag += OnEndDrag;
                lDragInput.PointerDown += OnPointerDown;
                lDragInput.PointerUp += OnPointerUp;
                lDragInput.PointerEnter += OnPointerEnter;
                lDragInput.PointerExit += OnPointerExit;
            }
            else if (lDragInput.IsNotNull())
            {
                // Removing a handler that was never added has no effect, so this branch is
                // harmless for a renderer that was never wired.
                lDragInput.BeginDrag -= OnDragBegin;
                lDragInput.Drag -= OnDrag;
                lDragInput.EndDrag -= OnEndDrag;
                lDragInput.PointerDown -= OnPointerDown;
                lDragInput.PointerUp -= OnPointerUp;
                lDragInput.PointerEnter -= OnPointerEnter;
                lDragInput.PointerExit -= OnPointerExit;
            }
        }

        /// <summary>
        /// Called when pointer drag beggins
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnDragBegin(PointerEventData aEventData)
        {
            // Drag is somewhat independant of order thereby it should
            // never be forwarded
            DispatchDragBegins(aEventData);
        }

        /// <summary>
        /// Called when pointer is dragged
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnDrag(PointerEventData aEventData)
        {
            // Drag is somewhat independant of order thereby it should
            // never be forwarded
            DispatchDragEvent(aEventData);
        }

        /// <summary>
        /// Called when pointer drag ends
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnEndDrag(PointerEventData aEventData)
        {
            // Drag is somewhat independant of order thereby it should
            // never be forwarded
            DispatchDragEnd(aEventData);
        }
        
        /// <summary>
        /// Called when pointer is pressed down
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnPointerDown(PointerEventData aEventData)
        {
            // A press halts any ongoing container motion before listeners are told about the
            // press.
            m_ItemContainer.StopMoving();

            DispatchPointerDown(aEventData);
        }

        /// <summary>
        /// Called when pointer is pressed up
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnPointerUp(PointerEventData aEventData)
        {
            DispatchPointerUp(aEventData);
        }

        /// <summary>
        /// Called when pointer enters the area
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnPointerEnter(PointerEventData aEventData)
        {
            DispatchPointerEnter(aEventData);
        }

        /// <summary>
        /// Called when pointer exits the area
        /// </summary>
        /// <param name="aEventData">The event data.</param>
        protected virtual void OnPointerExit(PointerEventData aEventData)
        {
            DispatchPointerExit(aEventData);
        }

        /// <summary>
        /// Dispatches drag begin events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchDragBegins(PointerEventData aEventData)
        {
            // SafeInvoke is used so that an event with no subscribers is not called.
            this.DragBegin.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches drag events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchDragEvent(PointerEventData aEventData)
        {
            this.Drag.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches drag end events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchDragEnd(PointerEventData aEventData)
        {
            this.DragEnd.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches pointer up events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchPointerUp(PointerEventData aEventData)
        {
            this.PointerUp.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches pointer down events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchPointerDown(PointerEventData aEventData)
        {
            this.PointerDown.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches pointer enter events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchPointerEnter(PointerEventData aEventData)
        {
            this.PointerEnter.SafeInvoke(aEventData);
        }

        /// <summary>
        /// Dispatches pointer exit events 
        /// </summary>
        /// <param name="aEventData">The event that triggered this method</param>
        protected void DispatchPointerExit(PointerEventData aEventData)
        {
            this.PointerExit.SafeInvoke(aEventData);
        }
               
        /// <summary>
        /// Setting the same value again is ignored, so listeners only ever see real transitions.
        /// </summary>
        protected void SetIsMoving_Internal(bool aValue)
        {
            if (this.IsMoving == aValue) { return; }

            this.IsMoving = aValue;

            this.IsMovingChanged.SafeInvoke(this.IsMoving);
        }
        #endregion // protected
    }
}
