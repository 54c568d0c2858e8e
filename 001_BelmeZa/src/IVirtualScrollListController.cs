/*
 * The list-side contract used by VirtualScrollList and the positioning behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The entries of a list and the rows shown for them.
    /// </summary>
    public interface IVirtualScrollListController
    {
        /// <summary>
        /// Each addition or removal makes DefaultPositioningBehaviour lay out the whole list again.
        /// </summary>
        event Action<IVirtualScrollItemMetaData> ItemAdded;
        event Action<IVirtualScrollItemMetaData> ItemRemoved;
        event Action<IVirtualScrollItemMetaData> ItemUnpooled;
        event Action<IVirtualScrollItemMetaData> ItemPooled;
        event Action<GameObject> RendererInstanciated;

        /// <summary>
        /// VirtualScrollList reads entries through GetItemAt, and the positioning behaviour through
        /// this indexer.
        /// </summary>
        IVirtualScrollItemMetaData this[int aIndex] { get; }
        int Count { get; }

        IVirtualScrollItemMetaData GetItemAt(int aIndex);
        void AddItem(IVirtualScrollEntry aModel);
        void AddItemAt(IVirtualScrollEntry aModel, int aIndex);
        void RemoveItem(IVirtualScrollEntry aModel);
        void RemoveItemAt(int aIndex);
        Coroutine PreloadRData(List<RData> aAvailableRData);
    }
}
