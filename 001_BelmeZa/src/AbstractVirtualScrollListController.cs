/*
 * Manages a virtual scroll list's item metadata and the pool of renderer GameObjects behind it.
 * AddItem and AddItemAt wrap each entry in a new T. The T takes its size from a per-RData cache,
 * or from one measuring load that is shared by every item waiting on that RData. Each metadata's
 * StateChanged event drives display: Displayed adds the item to the container and runs Unpool,
 * which reuses a pooled renderer or loads and instantiates one, while Hidden removes the item and
 * returns its renderer to a per-RData pool under an inactive GameObject. Init must run first,
 * since it creates every collection and the pool container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace BelmeZa
{
    /// <summary>
    /// T is built with new() for every added entry, so a subclass picks the metadata type that
    /// tracks size, state and target.
    /// </summary>
    public abstract class AbstractVirtualScrollListController<T> : UnityBehaviour, IVirtualScrollListComponent, IVirtualScrollListController where T : class, IVirtualScrollItemMetaData, new()
    {
        protected const string POOL_GAMEOBJECT_NAME = "Pool";
        protected IVirtualScrollListConfig                      m_Config                = null;
        protected IPositioningBehaviour                         m_PositioningBehaviour  = null;
        protected IVirtualScrollListItemContainer               m_ItemContainer         = null;
        protected List<T>                                       m_ItemMetaDataList      = null;
        /// <summary>
        /// Measured size per RData. The measuring load fills it, and AddItemAt reads it so that
        /// later entries of a known RData skip loading.
        /// </summary>
        protected Dictionary<RData, Vector2>                    m_EntrySizeByRData      = null;
        /// <summary>
        /// Items waiting on a measuring load, keyed by RData. A key exists only while that load
        /// runs, so one load serves every item of the same RData.
        /// </summary>
        protected Dictionary<RData, List<T>>                    m_PendingRDataLoading   = null;
        /// <summary>
        /// Free renderers per RData; Unpool takes from index 0 and PoolObject appends, so the
        /// earliest pooled renderer is reused first.
        /// </summary>
        protected Dictionary<RData, List<IVirtualScrollItem>>   m_PooledItem            = null;
        /// <summary>
        /// Metadata whose Unpool is currently loading its RData; only the keys are ever read.
        /// </summary>
        protected Dictionary<IVirtualScrollItemMetaData, bool>  m_UnpoolStack           = null;
        protected GameObject                                    m_PoolContainer         = null;

        public event Action<IVirtualScrollItemMetaData>             ItemAdded;
        public event Action<IVirtualScrollItemMetaData>             ItemRemoved;
        public event Action<IVirtualScrollItemMetaData>             ItemUnpooled;
        public event Action<IVirtualScrollItemMetaData>             ItemPooled;
        public event Action<GameObject>                             RendererInstanciated;
        public IVirtualScrollItemMetaData this[int aIndex]          { get { return m_ItemMetaDataList[aIndex];}}
        public int Count                                            { get { return m_ItemMetaDataList.Count; } }

        public IVirtualScrollItemMetaData GetItemAt(int aIndex)
        {
            return m_ItemMetaDataList[aIndex];
        }
        public void AddItem(IVirtualScrollEntry aModel)
        {
            AddItemAt(aModel, m_ItemMetaDataList.Count);
        }

        public void AddItemAt(IVirtualScrollEntry aModel, int aIndex)
        {
            // Clamps the index into [0, Count], so out-of-range values append or prepend: with 3
            // items, 10 becomes 3 and -2 becomes 0.
            aIndex = Mathf.Max(0,Mathf.Min(aIndex,m_ItemMetaDataList.Count));
            var entryMetaData = new T();
            // A known RData gives the size at once. Otherwise the entry starts without one and
            // receives it through UpdateSize when the measuring load ends.
            if(m_EntrySizeByRData.ContainsKey(aModel.RData))
            {
                entryMetaData.Init(m_EntrySizeByRData[aModel.RData], aModel,aIndex);
            }
            else
            {
                entryMetaData.Init(aModel,aIndex);
                LoadEntryRData(entryMetaData);
            }
            // Subscribing here routes every later display state change of this item to
            // MetaStateChanged.
            entryMetaData.StateChanged += MetaStateChanged;

            m_ItemMetaDataList.Insert(aIndex, entryMetaData);
            ItemAdded.SafeInvoke(entryMetaData);
        }

        public void RemoveItem(IVirtualScrollEntry aModel)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited, and removes
            // every metadata holding this entry, not only the first.
            for (int i = m_ItemMetaDataList.Count-1; i >= 0; --i)
            {
                var itemMeta = m_ItemMetaDataList[i];
                if (itemMeta.Entry == aModel)
                {
                    m_ItemMetaDataList.RemoveAt(i);
                    ItemRemoved.SafeInvoke(itemMeta);
                }
            }
        }

        public void RemoveItemAt( int aIndex)
        {
            // Matches the Index stored in each metadata rather than the list position, so every
            // entry carrying that Index is removed.
            for (int i = m_ItemMetaDataList.Count-1; i >= 0; --i)
            {
                 var itemMeta = m_ItemMetaDataList[i];
                 if (itemMeta.Index == aIndex)
                 {
                     m_ItemMetaDataList.RemoveAt(i);
                     ItemRemoved.SafeInvoke(itemMeta);
                     itemMeta.StateChanged -= MetaStateChanged;
                 }
            }
        }

        public Coroutine PreloadRData(List<RData> aAvailableRData)
        {
            // Measures each RData in turn; a caller can yield on the returned coroutine until all
            // sizes are cached, after which AddItem takes the cached branch.
            return this.StartCoroutineAdvanced(LoadEntryRData(aAvailableRData));
        }

        public void Init(IVirtualScrollListConfig aConfig)
        {
            m_Config = aConfig;
            m_PositioningBehaviour = m_Config.GetBehaviour<IPositioningBehaviour>();
            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_ItemMetaDataList = new List<T>();
            m_EntrySizeByRData = new Dictionary<RData, Vector2>();
            m_PendingRDataLoading = new Dictionary<RData, List<T>>();
            m_PooledItem = new Dictionary<RData, List<IVirtualScrollItem>>();
            m_UnpoolStack = new Dictionary<IVirtualScrollItemMetaData, bool>();
            m_PoolContainer = new GameObject(POOL_GAMEOBJECT_NAME);
            m_PoolContainer.transform.SetParent(m_Config.MaskTransform);
            m_PoolContainer.SetActive(false);
        }

        protected virtual void LoadEntryRData(T aItem)
        {
            // Only the first item of an RData starts a load; later ones join the waiting list and
            // are sized by that same load.
            if(m_PendingRDataLoading.ContainsKey(aItem.Entry.RData))
            {
                m_PendingRDataLoading[aItem.Entry.RData].Add(aItem);
            }
            else
            {
                m_PendingRDataLoading[aItem.Entry.RData] = new List<T>{aItem};
                this.StartCoroutineAdvanced(LoadEntryRData(aItem.Entry.RData));
            }
        }

        protected IEnumerator LoadEntryRData(List<RData> aRData)
        {
            foreach(var rdata in aRData)
            {
                // Yielding on each nested coroutine makes the loads run one after another rather
                // than all at once.
                yield return this.StartCoroutineAdvanced(LoadEntryRData(rdata));
            }
        }

        protected IEnumerator LoadEntryRData(RData aRData)
        {
            // Loads the RData only to read its root component's Size; no instance is created here,
            // and the RData is disposed once the size is taken.
            yield return aRData.Load();
            // A target that is not a GameObject ends the coroutine with an exception after
            // disposing; waiting items are not sized in that case.
            if(!(aRData.target is GameObject))
            {
                aRData.Dispose();
                throw new NullReferenceException(string.Format("VirtualScrollList::AddSizeReference -- Fail to load {0}\rTarget is null or not a GameObject.", aRData));
            }

            var itemRoot = ((GameObject)aRData.target).GetComponent(typeof(IVirtualScrollItem)) as IVirtualScrollItem;
            if (itemRoot == null)
            {
                aRData.Dispose();
                throw new MissingComponentException(string.Format("VirtualScrollList::AddSizeReference -- Missing {0} on {1} root", typeof(IVirtualScrollItem).Name, aRData));
            }

            var size = itemRoot.Size;
            // Assigning lets a repeated load of an RData that was already measured refresh its
            // size.
            m_EntrySizeByRData[aRData] = size;

            aRData.Dispose();
            // Sizes every item queued on this RData, then drops the key; later entries of this
            // RData find the cached size instead.
            if(m_PendingRDataLoading.ContainsKey(aRData))
            {
                for(var i = 0; i < m_PendingRDataLoading[aRData].Count; ++i)
                {
                    var item = m_PendingRDataLoading[aRData][i];
                    item.UpdateSize(size);
                }
                m_PendingRDataLoading[aRData].Clear();
                m_PendingRDataLoading.Remove(aRData);
            }
        }

        protected virtual void MetaStateChanged(IVirtualScrollItemMetaData aMetaData)
        {
            // Loading needs no action; only Displayed and Hidden move renderers into or out of the
            // container.
            switch(aMetaData.State)
            {
                case VirtualScrollListEnum.EScrollItemInfoState.Displayed:
                    ShowItem(aMetaData);
                    break;
                case VirtualScrollListEnum.EScrollItemInfoState.Loading:
                    break;
                case VirtualScrollListEnum.EScrollItemInfoState.Hidden:
                    HideItem(aMetaData);
                break;
            }
        }

        protected virtual IEnumerator Unpool(IVirtualScrollItemMetaData aMetaData)
        {
            // A metadata already loading here is skipped, so repeated Displayed changes during the
            // load do not create a second renderer.
            if(!m_UnpoolStack.ContainsKey(aMetaData))
            {
                if(!m_PooledItem.ContainsKey(aMetaData.Entry.RData))
                {
                    m_PooledItem.Add(aMetaData.Entry.RData, new List<IVirtualScrollItem>());
                }

                IVirtualScrollItem newItem = null;

                // An empty pool means a fresh instance: the RData is loaded, instantiated and
                // disposed. Otherwise a pooled renderer is reused without loading.
                if(m_PooledItem[aMetaData.Entry.RData].Count <= 0)
                {
                    m_UnpoolStack.Add(aMetaData, true);
                    yield return aMetaData.Entry.RData.Load();
                    m_UnpoolStack.Remove(aMetaData);

                    // The state may change while the load yields; anything other than Displayed
                    // hides the item and stops before instantiating.
                    if(aMetaData.State != VirtualScrollListEnum.EScrollItemInfoState.Displayed)
                    {
                        HideItem(aMetaData);
                        yield break;
                    }

                    var itemGameObject = Instantiate(aMetaData.Entry.RData.target) as GameObject;
                    if(itemGameObject == null)
                    {
                        aMetaData.Entry.RData.Dispose();
                        HideItem(aMetaData);
                        throw new NullReferenceException(string.Format("Failed to instanciate Scroll item[{0}] ", aMetaData.Entry.RData));
                    }

                    newItem = itemGameObject.GetComponent(typeof(IVirtualScrollItem)) as IVirtualScrollItem;
                    if(newItem == null)
                    {
                        HideItem(aMetaData);
                        throw new MissingComponentException(string.Format("Scroll item[{0}] doesn't have componenet extending {1} at it's root.", itemGameObject.name, typeof(IVirtualScrollItem).Name));
                    }

                    // Raised once per newly instantiated GameObject before it is bound as a
                    // target; reused renderers do not raise it.
                    RendererInstanciated.SafeInvoke(itemGameObject);

                    aMetaData.Entry.RData.Dispose();
                }
                else
                {
                    newItem = m_PooledItem[aMetaData.Entry.RData][0];
                    m_PooledItem[aMetaData.Entry.RData].RemoveAt(0);
                }
                
                // Checked again after either branch: a Hidden item is hidden instead of bound,
                // otherwise ItemUnpooled fires and the renderer becomes the target.
                if (aMetaData.State == VirtualScrollListEnum.EScrollItemInfoState.Hidden)
                {
                    HideItem(aMetaData);
                }
                else
                {
                    ItemUnpooled.SafeInvoke(aMetaData);
                    aMetaData.SetTarget(newItem);
                }
            }
        }

        protected virtual void ShowItem(IVirtualScrollItemMetaData aMetaData)
        {
            // The item joins the container first, then Unpool fetches its renderer, which can span
            // several frames when a load is needed.
            m_ItemContainer.AddChild(aMetaData);
            StartCoroutine(Unpool(aMetaData));
        }

        protected virtual void HideItem(IVirtualScrollItemMetaData aMetaData)
        {
            m_ItemContainer.RemoveChild(aMetaData);
            PoolObject(aMetaData);
        }

        protected virtual void PoolObject(IVirtualScrollItemMetaData aMetaData)
        {
            if(!m_PooledItem.ContainsKey(aMetaData.Entry.RData))
            {
                m_PooledItem.Add(aMetaData.Entry.RData, new List<IVirtualScrollItem>());
            }

            // A metadata hidden before its renderer arrived has no target; ItemPooled still fires
            // and the target is cleared either way.
            if(aMetaData.Target.IsNotNull())
            {
                aMetaData.Target.Pool();
                m_PooledItem[aMetaData.Entry.RData].Add(aMetaData.Target);
                // Parenting under the inactive pool container keeps pooled renderers out of view.
                aMetaData.Target.SetParent(m_PoolContainer.transform);
            }
            ItemPooled.SafeInvoke(aMetaData);
            aMetaData.SetTarget(null);
        }
    }
}
