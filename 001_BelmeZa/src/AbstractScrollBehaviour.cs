namespace BelmeZa
{
    using UnityEngine;

    /// <summary>
    /// Base class for scollbehaviours 
    /// </summary>
    public abstract class AbstractScrollBehaviour : AbstractScrolllistBehaviour, IScrollBehaviour
    {
        #region protected members
        /// <summary>
        /// The Item Container.
        /// </summary>
        protected IVirtualScrollListItemContainer m_ItemContainer;

        /// <summary>
        /// The Scroller.
        /// </summary>
        protected IVirtualScrollerController m_Scroller;

        /// <summary>
        /// The Item List.
        /// </summary>
        protected IVirtualScrollListController m_ItemList;
        #endregion // protected

        #region Public Methods
        /// <summary>
        /// This method is called in the VirtualScrollList's Init method, do not modify
        /// </summary>
        /// <param name="aConfig">The scrolllist config.</param>
        public override void Init(IVirtualScrollListConfig aConfig)
        {
            // Must run first, because the lookups below read m_Config.
            base.Init(aConfig);

            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_Scroller = m_Config.Scroller<IVirtualScrollerController>();
            m_ItemList = m_Config.ScrollList<IVirtualScrollListController>();
        }

        /// <summary>
        /// Scrolls an entry to the indexed position.
        /// </summary>
        /// <param name="aIndex">The position index.</param>
        public abstract void ScrollTo(int aIndex);

        /// <summary>
        /// Updates the view to snap the given position to the top of the viewport.
        /// </summary>
        /// <param name="aPosition">Position to snap.</param>
        public abstract void ScrollTo(float aPosition);

        /// <summary>
        /// Updates the view to snap the given percent position from the scrolllist container,
        /// to the top of the viewport.
        /// </summary>
        /// <param name="aPercent">Percent.</param>
        public abstract void ScrollToPercent(float aPercent);

        /// <summary>
        /// Scroll to the position of the given scrolllist entry.
        /// </summary>
        /// <param name="aModel">Scrollist entry.</param>
        public virtual void ScrollTo(IVirtualScrollEntry aModel)
        {
            // A linear search by reference equality on Entry. Only the first match is scrolled to,
            // and if nothing matches the call does nothing.
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                if (m_ItemList[i].Entry == aModel)
                {
                    this.ScrollTo(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Scroll to the position of the entry holding the given data.
        /// </summary>
        /// <param name="aObject">The scrolllist entry data</param>
        public virtual void ScrollToObject(object aObject)
        {
            // Data is compared with ==, which for object means reference equality. The first match
            // wins, and with no match the call does nothing.
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                if (m_ItemList[i].Data == aObject)
                {
                    this.ScrollTo(i);
                    return;
                }
            }
        }


        /// <summary>
        /// Scroll using the provided ScrollEnum.
        /// </summary>
        /// <param name="aValue">ScrollEnum</param>
        public virtual void ScrollTo(VirtualScrollListEnum.EScrollTo aValue)
        {
            // The default is the non-immediate overload.
            this.ScrollTo(false, aValue);
        }

        /// <summary>
        /// Moves the item container to the given position.
        /// </summary>
        /// <param name="aValue">The item container's go-to position.</param>
        public virtual void ScrollTo(Vector3 aValue)
        {
            // The default is the non-immediate overload.
            this.ScrollTo(false, aValue);
        }

        /// <summary>
        /// Moves the item container to the given position.
        /// </summary>
        /// <param name="aImmediate">
        /// If true the item container will be moved instantaneously, 
        /// otherwise the movement is animated.
        /// </param>
        /// <param name="aValue">The item container's go-to position.</param>
        public virtual void ScrollTo(bool aImmediate, Vector3 aValue)
        {
            // The target position is passed to the scroller as given, and aImmediate is not
            // forwarded to it.
            m_Scroller.ScrollTo(aValue);
        }

        /// <summary>
        /// Scroll using the provided ScrollEnum.
        /// </summary>
        /// <param name="aImmediate">
        /// If true the item container will be moved instantaneously, 
        /// otherwise the movement is animated.
        /// </param>
        /// <param name="aValue">ScrollEnum</param>
        public virtual void ScrollTo(bool aImmediate, VirtualScrollListEnum.EScrollTo aValue)
        {
            // The preset is passed on to the scroller, and aImmediate is not forwarded to it.
            m_Scroller.ScrollTo(aValue);
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// Called when object is about to get Destroyed
        /// </summary>
        protected void OnDestroy()
        {
            // Clearing the caches drops references to the other list parts.
            m_ItemContainer = null;
            m_Scroller = null;
            m_ItemList = null;

            base.OnDestroy();
        }
        #endregion // protected
    }
}
