/*
 * Keeps the entries' layout and their shown/hidden states in step with the list. Init hooks list
 * additions and removals, each added entry's size changes and the container's moves. A structural
 * or size change calls Layout, which renumbers and places every entry, sets the container bounds
 * and then calls UpdateDisplayed. A move calls UpdateDisplayed directly. UpdateDisplayed
 * re-centres the index window on the entry nearest the viewport centre and switches entry states
 * to match it.
 */
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Lays the entries end to end along the fill direction from the container's origin, and shows the
    /// m_MaxDisplayedItems entries around the one nearest the viewport centre.
    /// </summary>
    public class DefaultPositioningBehaviour : AbstractScrolllistBehaviour, IPositioningBehaviour
    {
        /// <summary>
        /// Read only in Init to size the index window, so changing it afterwards has no effect on a
        /// running list.
        /// </summary>
        public int m_MaxDisplayedItems = 10;

        private IVirtualScrollListController m_ItemList;
        private IVirtualScrollListItemContainer m_ItemContainer;
        private IScrollListViewport m_Viewport;
        /// <summary>
        /// Window of shown indices; UpdateDisplayed re-centres it on each call and changes entry
        /// states only when it reports NeedUpdate.
        /// </summary>
        private VirtualScrollIndexBounds m_IndexBounds;
        /// <summary>
        /// Re-entry guard of UpdateDisplayed; a nested call only sets m_UpdatePending, and the
        /// running loop then makes another pass.
        /// </summary>
        private bool m_Updating;
        private bool m_UpdatePending;

        public override void Init(IVirtualScrollListConfig aConfig)
        {
            // base.Init runs first because every line after it reads m_Config.
            base.Init(aConfig);
            m_ItemList = m_Config.ScrollList<IVirtualScrollListController>();
            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_Viewport = m_Config.ViewPort<IScrollListViewport>();
            // The window exists before the handlers are subscribed, so no event can reach
            // UpdateDisplayed without it.
            m_IndexBounds = new VirtualScrollIndexBounds(m_MaxDisplayedItems);
            m_ItemList.ItemAdded += OnItemAdded;
            m_ItemList.ItemRemoved += OnItemRemoved;
            m_ItemContainer.PositionChanged += UpdateDisplayed;
        }

        public Vector2 ItemPositionCloserTo(Vector2 aPosition)
        {
            // An empty list gives zero. Otherwise the result is the Position of the entry nearest
            // the viewport centre (container at aPosition) minus the viewport centre: an entry at
            // (0,-150) with the centre at (0,-100) gives (0,-50).
            return m_ItemList.Count == 0 ? Vector2.zero : m_ItemList[IndexCloserTo(aPosition)].Position - ViewportCentre;
        }

        /// <summary>
        /// Midpoint of the viewport edges: Left -200, Right 200, Top 0, Bottom -400 gives (0,-200).
        /// </summary>
        private Vector2 ViewportCentre => new Vector2((m_Viewport.Left + m_Viewport.Right) * 0.5f, (m_Viewport.Top + m_Viewport.Bottom) * 0.5f);

        private int IndexCloserTo(Vector2 aContainerPosition)
        {
            // Moves the viewport centre into container space. With the container at (0,300) and
            // the centre at (0,-200), entries are compared against (0,-500).
            var lCentre = ViewportCentre - aContainerPosition;
            int lBest = 0;
            // Linear scan over every entry on each call. The strict comparison keeps the lower
            // index on a tie. An empty list returns 0, so callers check Count first.
            for (int i = 1; i < m_ItemList.Count; i++)
            {
                if ((m_ItemList[i].Position - lCentre).sqrMagnitude < (m_ItemList[lBest].Position - lCentre).sqrMagnitude) lBest = i;
            }
            return lBest;
        }

        private void OnItemAdded(IVirtualScrollItemMetaData aItem)
        {
            // Subscribing here makes any later resize of this entry re-run Layout.
            aItem.SizeChanged += OnSizeChanged;
            Layout();
        }

        private void OnItemRemoved(IVirtualScrollItemMetaData aItem)
        {
            aItem.SizeChanged -= OnSizeChanged;
            // Hidden here directly, because UpdateDisplayed only changes entries it reaches
            // through the list's indices.
            aItem.ChangeState(VirtualScrollListEnum.EScrollItemInfoState.Hidden);
            Layout();
        }

        private void OnSizeChanged(int aIndex)
        {
            // The index is not used; any resize re-lays out the whole list.
            Layout();
        }

        private void Layout()
        {
            var lFill = m_Config.FillDirection;
            bool lVertical = VirtualScrollListEnum.IsVertical(lFill);
            // Top-to-bottom and right-to-left lists grow toward negative coordinates from the
            // container's origin.
            float lSign = lFill == VirtualScrollListEnum.EFillDirection.TopToBottom || lFill == VirtualScrollListEnum.EFillDirection.RightToLeft ? -1f : 1f;
            float lLength = 0f;
            float lCross = 0f;
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                var lItem = m_ItemList[i];
                // Renumbering on every pass keeps Index equal to list position after inserts and
                // removals.
                lItem.Index = i;
                if (i > 0) lLength += m_Config.PaddingBetweenItems;
                float lSize = lVertical ? lItem.Height : lItem.Width;
                // Example, top to bottom with padding 10 and heights 100 then 50: the first centre
                // is -50 and the length becomes 100. The second centre is -(110+25) = -135 and the
                // length becomes 160.
                float lCentre = lSign * (lLength + lSize * 0.5f);
                lItem.SetPosition(lVertical ? 0f : lCentre, lVertical ? lCentre : 0f);
                lLength += lSize;
                lCross = Mathf.Max(lCross, lVertical ? lItem.Width : lItem.Height);
            }
            // With a negative sign the bounds run from -length to 0. In the example that is yMin
            // -160 and yMax 0, with the cross axis centred on 0 and as wide as the widest entry.
            float lStart = lSign < 0f ? -lLength : 0f;
            m_ItemContainer.SetBounds(lVertical ? new Rect(-lCross * 0.5f, lStart, lCross, lLength) : new Rect(lStart, -lCross * 0.5f, lLength, lCross));
            // Positions changed, so the entry nearest the centre may have changed too.
            UpdateDisplayed();
        }

        /// <summary>
        /// Entries leaving the window are hidden before new ones are shown, so their rows are reused.
        /// A call made while rows are shown runs once they are.
        /// </summary>
        private void UpdateDisplayed()
        {
            if (m_Updating)
            {
                m_UpdatePending = true;
                return;
            }
            m_Updating = true;
            do
            {
                // Cleared at the start of each pass, so only calls made during this pass cause
                // another one.
                m_UpdatePending = false;
                int lCount = m_ItemList.Count;
                m_IndexBounds.SetMaxEnd(lCount);
                // Skipped on an empty list, where IndexCloserTo would still answer 0.
                if (lCount > 0) m_IndexBounds.SetMid(IndexCloserTo(m_ItemContainer.LocalPosition));
                // In a do-while, continue jumps to the while test, so a pass with nothing to
                // change still repeats if a call arrived meanwhile.
                if (!m_IndexBounds.NeedUpdate) continue;
                for (int i = 0; i < lCount; i++)
                {
                    if (!m_IndexBounds.Contains(i)) m_ItemList[i].ChangeState(VirtualScrollListEnum.EScrollItemInfoState.Hidden);
                }
                for (int i = 0; i < lCount; i++)
                {
                    if (m_IndexBounds.Contains(i)) m_ItemList[i].ChangeState(VirtualScrollListEnum.EScrollItemInfoState.Displayed);
                }
                // Marks the current window as applied, so a later call with the same window
                // changes no states.
                m_IndexBounds.Updated();
            }
            while (m_UpdatePending);
            m_Updating = false;
        }
    }
}
