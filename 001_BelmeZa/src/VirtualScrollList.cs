/*
 * Owns a list's parts and gives them to each other. Awake gathers every MonoBehaviour under the
 * object, including inactive ones. It keeps the list controller, then calls Init on each list
 * component. Each part resolves the others through the config accessors, which all search the same
 * gathered array by type. The public list methods forward to the controller, so they work only
 * after Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The list a screen holds. It is its parts' config: on wake it gathers the parts found under it
    /// (list controller, container, viewport on the mask, scroller, scrollbar, wheel controller and
    /// behaviours) and calls Init on each; Ready is raised at Start, so listeners added in Awake hear it.
    /// </summary>
    public class VirtualScrollList : UnityBehaviour, IVirtualScrollList, IVirtualScrollListConfig
    {
        public RectTransform m_Mask;
        public VirtualScrollListEnum.EFillDirection m_FillDirection = VirtualScrollListEnum.EFillDirection.TopToBottom;
        public float m_PaddingBetweenItems = 0f;
        public float m_ScrollSpeed = 1f;
        public bool m_UseMouseWheel = true;
        public bool m_UseScrollbar = true;
        public bool m_AutoHideScrollbar = true;
        public bool m_AutoScaleHandle = true;

        /// <summary>
        /// Gathered once. Parts added under the list after Awake are never found.
        /// </summary>
        private MonoBehaviour[] m_Parts;
        private IVirtualScrollListController m_Controller;

        public event Action<IVirtualScrollList> Ready;

        public bool IsReady { get; private set; }

        protected void Awake()
        {
            // Includes this object's own components and inactive children.
            m_Parts = GetComponentsInChildren<MonoBehaviour>(true);
            m_Controller = Part<IVirtualScrollListController>();
            // All parts are gathered before the first Init runs, so any part can resolve any other
            // inside its Init, whatever order they come in.
            foreach (var lPart in m_Parts.OfType<IVirtualScrollListComponent>())
            {
                lPart.Init(this);
            }
        }

        protected void Start()
        {
            IsReady = true;
            Ready.SafeInvoke(this);
        }

        private T Part<T>()
        {
            // First match in GetComponentsInChildren order wins when several parts share a type.
            // No match gives null.
            return m_Parts.OfType<T>().FirstOrDefault();
        }

        public int Count => m_Controller.Count;

        public IVirtualScrollItemMetaData GetItemAt(int aIndex) => m_Controller.GetItemAt(aIndex);

        public void AddItem(IVirtualScrollEntry aModel) => m_Controller.AddItem(aModel);

        public void RemoveItemAt(int aIndex) => m_Controller.RemoveItemAt(aIndex);

        public Coroutine PreloadRData(List<RData> aAvailableRData) => m_Controller.PreloadRData(aAvailableRData);

        /// <summary>
        /// The accessor names do not narrow the search: each returns the first gathered part of
        /// type T.
        /// </summary>
        T IVirtualScrollListConfig.GetBehaviour<T>() => Part<T>();
        T IVirtualScrollListConfig.ItemContainer<T>() => Part<T>();
        T IVirtualScrollListConfig.ViewPort<T>() => Part<T>();
        T IVirtualScrollListConfig.ScrollList<T>() => Part<T>();
        T IVirtualScrollListConfig.Scroller<T>() => Part<T>();
        /// <summary>
        /// A disabled scrollbar or mouse wheel gives the default value, so parts asking for it get
        /// no instance.
        /// </summary>
        T IVirtualScrollListConfig.Scrollbar<T>() => m_UseScrollbar ? Part<T>() : default(T);
        T IVirtualScrollListConfig.MouseWheelController<T>() => m_UseMouseWheel ? Part<T>() : default(T);

        RectTransform IVirtualScrollListConfig.MaskTransform => m_Mask;
        /// <summary>
        /// Reads m_Mask.gameObject, so m_Mask must be assigned before this is asked for.
        /// </summary>
        GameObject IVirtualScrollListConfig.Mask => m_Mask.gameObject;
        VirtualScrollListEnum.EFillDirection IVirtualScrollListConfig.FillDirection => m_FillDirection;
        float IVirtualScrollListConfig.PaddingBetweenItems => m_PaddingBetweenItems;
        float IVirtualScrollListConfig.ScrollSpeed => m_ScrollSpeed;
        bool IVirtualScrollListConfig.UseMouseWheel => m_UseMouseWheel;
        bool IVirtualScrollListConfig.UseScrollbar => m_UseScrollbar;
        bool IVirtualScrollListConfig.AutoHideScrollbar => m_AutoHideScrollbar;
        bool IVirtualScrollListConfig.AutoScaleHandle => m_AutoScaleHandle;
    }
}
