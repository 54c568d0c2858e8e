namespace BelmeZa
{
    /// <summary>
    /// Base class for VirtualScollList behaviours.
    /// </summary>
    public class AbstractScrolllistBehaviour : UnityBehaviour
    {
        #region public
        /// <summary>
        /// This method is called in VirtualScrollList's Init method, do not modify
        /// </summary>
        /// <param name="aConfig">The scrolllist config.</param>
        public virtual void Init(IVirtualScrollListConfig aConfig)
        {
            // Derived behaviours call this first and then resolve their own parts from m_Config.
            m_Config = aConfig;
        }
        #endregion // public

        #region protected members
        /// <summary>
        /// The VirtualScrollList config.
        /// </summary>
        protected IVirtualScrollListConfig m_Config;
        #endregion // protected members

        /// <summary>
        /// Called when object is about to get destroyed instance. 
        /// </summary>
        protected void OnDestroy()
        {
            // Set to null on destroy, so any derived code that runs after this must check m_Config
            // for null, as AbstractDragBehaviour does.
            m_Config = null;

            base.OnDestroy();
        }
    }
}
