using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A virtual scroll list as its users see it: Ready once every part is set up, then entries.
    /// </summary>
    public interface IVirtualScrollList
    {
        event Action<IVirtualScrollList> Ready;

        bool IsReady { get; }
        int Count { get; }

        IVirtualScrollItemMetaData GetItemAt(int aIndex);
        void AddItem(IVirtualScrollEntry aModel);
        void RemoveItemAt(int aIndex);
        Coroutine PreloadRData(List<RData> aAvailableRData);
    }
}
