/*
 * One tab of the crafting screen that lists the gems of a single color in a snapping scroll list.
 * Init pulls that color's gems from CraftingManager, builds one panel per gem, hooks the rotation
 * handlers and preselects a gem. Clear unhooks those handlers and empties the list, so Clear has
 * to run before a second Init, or each handler would be added twice. When the list starts moving,
 * every panel gets SetGemRotation(true). Once the list settles, the selected panel gets
 * SetGemRotation(false). The notification-icon handlers are hooked once in Awake and removed only
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CraftingGemTab : MonoBehaviour
{
	public RectTransform m_ScrollListParent;
	public SnapingScrollList m_ScrollList;
	public EPowerColor m_Color;
	public NotifIcon m_NotifIcon;

    /// <summary>
    /// Same order as the scroll list items, so a selected item index is also an index into this
    /// list.
    /// </summary>
    private List<Gem> m_Gems;

    public int m_TabIndex
    {
        get;
        private set;
    }

    /// <summary>
    /// Valid only after Init has filled m_Gems.
    /// </summary>
    public Gem GetSelectedGem()
    {
        return m_Gems[m_ScrollList.SelectedElement];
    }

	private void Awake()
	{
		m_ScrollList.OnStartMove += UpdateNotifIconStatus;
		m_ScrollList.OnSelectedItemChange += UpdateNotifIconStatus;
	}

	public void Init(int TabIndex)
	{
        m_TabIndex = TabIndex;
        m_Gems = CraftingManager.Instance.GetGemByColor(m_Color);

		// Creates exactly one list item per gem, so the loop below can index Items and m_Gems
		// together.
		m_ScrollList.AddElements(m_Gems.Count, EFX.CRAFTING_ELEMENT);

		for (int i = 0; i < m_Gems.Count; ++i)
		{
			GemInfoPanel gemInfo = m_ScrollList.Items[i].GetComponent<GemInfoPanel>();
			gemInfo.m_HideGemOnDisable = false;
			gemInfo.ActivateNotifIcon(true);
			gemInfo.UpdateSlotStats(m_Gems[i]);
		}

		m_ScrollList.OnStartMove += ResetRotationSelection;
		m_ScrollList.OnDestinationReached += UpdateRotationSelection;

		UpdateSelected();
	}

	public void Clear()
	{
        m_ScrollList.OnStartMove -= ResetRotationSelection;
        m_ScrollList.OnDestinationReached -= UpdateRotationSelection;
        m_ScrollList.ClearList();
	}

	/// <summary>
	/// Removes only the Awake subscriptions; the rotation handlers are removed in Clear.
	/// </summary>
	void OnDestroy()
	{
		m_ScrollList.OnStartMove -= UpdateNotifIconStatus;
		m_ScrollList.OnSelectedItemChange -= UpdateNotifIconStatus;
	}

	public void UpdateRotationSelection()
	{
		GameObject lItem = m_ScrollList.GetElementAtIndex(m_ScrollList.SelectedElement);
		if (lItem != null)
		{
			GemInfoPanel lGemReward = lItem.GetComponent<GemInfoPanel>();
			lGemReward.SetGemRotation(false);
		}
	}

	private void ResetRotationSelection()
	{
		// The item count is read once, before the loop starts.
		for (int i = m_ScrollList.Items.Count, j = 0; j < i; ++j)
		{
			GameObject lItem = m_ScrollList.GetElementAtIndex(j);
			if (lItem != null)
			{
				GemInfoPanel lGemReward = lItem.GetComponent<GemInfoPanel>();
				lGemReward.SetGemRotation(true);
			}
		}
	}

    /// <summary>
    /// Picks the gem to scroll to: the highest-tier craftable gem, else the first gem that is
    /// neither craftable nor owned, else the highest-tier owned gem.
    /// </summary>
    public void UpdateSelected()
	{
        // Treats CraftingManager.m_Gem as blocks of five gems per color, with color values
        // starting at 1. For a color with value 3, lBeg is 5 * 2 = 10 and the block covers indices
        // 10 to 14.
        int lBeg = 5 * ((int)m_Color-1);
        int lEnd = lBeg + 5;

        int lBestOwnedGem = -1;
        int lBestCraftableGem = -1;
        int lShortestBuyGem = -1;
        int lBestOwnedTier = -1;
        int lBestTier = -1;

        for (int i = 0, j = CraftingManager.Instance.m_Gem.Count; i < j; ++i)
        {
            Gem lGem = CraftingManager.Instance.m_Gem[i];

            if(i >= lBeg && i < lEnd)
            {
                int lTier = (int)lGem.m_Tier;

                // Craftability is tested first, so a gem that is both craftable and owned counts
                // as craftable.
                if(lGem.IsCraftable())
                {
                    // The strict comparison lets the earlier index win when tiers are equal.
                    if (lTier > lBestTier)
                    {
                        lBestTier = lTier;
                        lBestCraftableGem = i;
                    }
                }
                else if(lGem.m_Owned)
                {
                    if (lTier > lBestOwnedTier)
                    {
                        lBestOwnedTier = lTier;
                        lBestOwnedGem = i;
                    }
                }
                else
                {
                    // Keeps only the first, lowest-index gem found in this group.
                    if (lShortestBuyGem == -1)
                    {
                        lShortestBuyGem = i;
                    }
                }
            }
        }
        // If the block holds no gems, every candidate stays -1 and GoTo receives -1.
        int lSelectedIndex = 0;
        if (lBestCraftableGem != -1)
        {
            lSelectedIndex = lBestCraftableGem;
        }
        else if(lShortestBuyGem != -1)
        {
            lSelectedIndex = lShortestBuyGem;
        }
        else
        {
            lSelectedIndex = lBestOwnedGem;
        }

        // GoTo gets an index within this color's block, and that only matches the tab list if
        // each color's gems are in order within their block.
        m_ScrollList.GoTo(lSelectedIndex == -1 ? -1 : lSelectedIndex - lBeg, true, EScrollCause.Other);
	}

	/// <summary>
	/// Refreshes only the selected panel, using the gem at the same index.
	/// </summary>
	public void UpdateSelectedPanel()
	{
		GemInfoPanel lPanelGem = m_ScrollList.Items[m_ScrollList.SelectedElement].GetComponent<GemInfoPanel>();
        lPanelGem.UpdateSlotStats(m_Gems[m_ScrollList.SelectedElement]);
	}

	public void UpdateSelectedNotifIconStatus()
	{
		GemInfoPanel lPanelGem = m_ScrollList.Items[m_ScrollList.SelectedElement].GetComponent<GemInfoPanel>();
		lPanelGem.CheckUpdateStatus();
	}

	public void UpdateNotifIconStatus()
	{
		// The tab works without a notification icon; the update is skipped when none is assigned.
		if (m_NotifIcon != null)
		{
			m_NotifIcon.UpdateStatus(true);
		}
	}
}
