/*
 * Declares a deprecated generic scroll list that exposes the list component and controller
 * surface: adding and removing items by model or by index, indexed lookup and a count, preloading
 * of rendering data returned as a coroutine, and events for item lifecycle and renderer creation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa {

    /// <summary>
    /// The attribute has no error flag, so each use of the type compiles with a warning pointing to
    /// the replacement controller and positioning script, and existing callers still build.
    /// </summary>
    [Obsolete("Use DefaultVirtualScrollListController instead with a DefaultPositioningBehaviour script too")]
    public abstract class AbstractVirtualScrollList<T> : UnityBehaviour, IVirtualScrollListComponent, IVirtualScrollListController where T : class, IVirtualScrollItemMetaData, new() {

        #region MonoBehaviour functions

        public void Init(IVirtualScrollListConfig aConfig) {
            throw new NotImplementedException();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The add, remove, pool and unpool events carry item metadata, while RendererInstanciated
        /// passes the created GameObject instead.
        /// </summary>
        public event Action<IVirtualScrollItemMetaData> ItemAdded;
        public event Action<IVirtualScrollItemMetaData> ItemRemoved;
        public event Action<IVirtualScrollItemMetaData> ItemUnpooled;
        public event Action<IVirtualScrollItemMetaData> ItemPooled;
        public event Action<GameObject> RendererInstanciated;

        public IVirtualScrollItemMetaData this[int aIndex] {
            get { throw new NotImplementedException(); }
        }

        public int Count {
            get { throw new NotImplementedException(); }
        }

        public IVirtualScrollItemMetaData GetItemAt(int aIndex) {
            throw new NotImplementedException();
        }

        public void AddItem(IVirtualScrollEntry aModel) {
            throw new NotImplementedException();
        }

        public void AddItemAt(IVirtualScrollEntry aModel, int aIndex) {
            throw new NotImplementedException();
        }

        public void RemoveItem(IVirtualScrollEntry aModel) {
            throw new NotImplementedException();
        }

        public void RemoveItemAt(int aIndex) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// It returns a Unity Coroutine handle, so a caller can yield on it to wait until
        /// preloading ends.
        /// </summary>
        public Coroutine PreloadRData(List<RData> aAvailableRData) {
            throw new NotImplementedException();
        }

        #endregion
    } // AbstractVirtualScrollList
}
