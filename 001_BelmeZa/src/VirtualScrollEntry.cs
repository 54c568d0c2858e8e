/*
 * Pairs an RData with an arbitrary data object as one list entry, and Destroy releases both
 * references so the entry no longer holds them.
 */
namespace BelmeZa
{
    public class VirtualScrollEntry : IDestroyable, IVirtualScrollEntry
    {
        private object m_Data;
        private RData m_RData;

        public VirtualScrollEntry(RData aRData, object aData)
        {
            m_RData = aRData;
            m_Data = aData;
        }

        public virtual RData RData => m_RData;

        public virtual object Data => m_Data;

        public void Destroy()
        {
            m_Data = null;
            m_RData = null;
        }
    }
}
