/*
 * One colour tab of a PowerGrid. It collects power ids through AddPowedId, counts how many are
 * unlocked, fills the star and count texts, and drives its notification icon. Normal tabs page
 * powers 16 at a time. The Merlok tab, meaning the NONE colour when the parent displays Merlok
 * powers, puts one power on each page. Merlok power data is loaded as powers are added and
 * unloaded when the tab is destroyed. The expected order is SetParentGrid, then the AddPowedId
 * calls, then Init.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PowerGridTab : MonoBehaviour
{
    public EPowerColor m_Color;
    public TextMeshProUGUI m_StarCountText;
    public TextMeshProUGUI m_PowerCountText;
    public ButtonIgloo m_ChangeTabButton;
    public GameObject m_NotifIcon;
    public GameObject m_DisabledStateImage;
    public int m_MaxPowersByColorCount;
    private PowerGrid m_ParentGrid;
    private int m_UnlockedPowerCount;
    private List<EPower> m_PowerIdList = new List<EPower>();

    public List<EPower> PowerIdList
    {
        get
        {
            return m_PowerIdList;
        }
    }

    public int NbTotalPower
    {
        get
        {
            return m_PowerIdList.Count;
        }
    }

    public int NbPages
    {
        get
        {
            if (m_ParentGrid != null && m_ParentGrid.m_DisplayMerlockPowerTab && m_Color == EPowerColor.NONE)
            {
                return m_PowerIdList.Count;
            }
            // At least one page even when empty; for example 0 or 16 powers give 1 page and 17
            // give 2.
            return Mathf.Max(1, Mathf.CeilToInt(m_PowerIdList.Count / 16f));
        }
    }

    public void SetParentGrid(PowerGrid aPowerGrid)
    {
        m_ParentGrid = aPowerGrid;
    }

    /// <summary>
    /// For the Merlok tab (the NONE colour tab), SetParentGrid must come first, and it is also
    /// needed whenever the tab holds powers. The count text only includes powers added before this
    /// call.
    /// </summary>
    public void Init()
    {
        if (m_StarCountText != null)
        {
            m_StarCountText.text = m_Color != EPowerColor.NONE || !m_ParentGrid.m_DisplayMerlockPowerTab ? PowerUtil.GetMasteredPowerCountByColor(m_Color, false).ToString() : PowerUtil.GetMasteredMerlokPowerCount().ToString();
        }
        if (m_PowerCountText != null)
        {
            // m_MaxPowersByColorCount is set in the inspector, not taken from the list; for
            // example 5 unlocked with a max of 12 reads "5/12".
            m_PowerCountText.text = m_UnlockedPowerCount.ToString() + "/" + m_MaxPowersByColorCount.ToString();
        }
        UpdateNotifIconStatus();
    }

    private void OnDestroy()
    {
        // Unloads the specific data of every Merlok power in the tab, matching the loads started
        // in AddPowedId.
        foreach (EPower aPower in m_PowerIdList)
        {
            if (PowerUtil.GetPowerData(aPower).m_IsMerlokPower)
            {
                PowerUtil.GetPowerData(aPower).UnloadSpecificPowerData();
            }
        }
    }

    public void OnClickTabPressed()
    {
        // Clicks are dropped while the parent grid locks navigation; this needs the parent grid to
        // be set.
        if (m_ParentGrid.IsNavigationLocked)
        {
            return;
        }
        m_ParentGrid.OnClickTabPressed(m_Color);
    }

    /// <summary>
    /// Duplicates are not checked, so adding a power twice lists it and counts it twice. Unlock
    /// state is sampled once, at add time.
    /// </summary>
    public void AddPowedId(EPower aPower)
    {
        m_PowerIdList.Add(aPower);
        if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower))
        {
            ++m_UnlockedPowerCount;
        }
        if (m_ParentGrid != null && m_ParentGrid.m_DisplayMerlockPowerTab && PowerUtil.GetPowerData(aPower).m_IsMerlokPower)
        {
            // The load runs as a coroutine on this tab, so it stops if the tab's GameObject is
            // deactivated or destroyed.
            StartCoroutine(PowerUtil.GetPowerData(aPower).LoadSpecificPowerData());
        }
    }

    public void UpdateNotifIconStatus()
    {
        m_NotifIcon.SetActive(ContainsNotifIcon(m_PowerIdList));
    }

    public void SetInteractable(bool aValue)
    {
        m_ChangeTabButton.interactable = aValue;
    }

    public bool PagesHaveNotifIcons(int aPageStart, int aPageEnd)
    {
        List<EPower> range = GetPowerListPerPageRange(aPageStart, aPageEnd);
        return ContainsNotifIcon(range);
    }

    private bool ContainsNotifIcon(List<EPower> aPowerList)
    {
        bool hasNotification = false;
        PowerProgressionManager powerProgressionManager = ProgressionManager.PowerProgressionManager;
        // Stops at the first power with a notification; powers with no progression are skipped.
        // HasNotification receives true when the parent grid is not a power selector.
        for (int index = 0; index < aPowerList.Count; ++index)
        {
            PowerProgression progression = powerProgressionManager.GetProgression(aPowerList[index]);
            if (progression != null && progression.HasNotification(!m_ParentGrid.IsPowerSelector))
            {
                hasNotification = true;
                break;
            }
        }
        return hasNotification;
    }

    public List<EPower> GetPowerListPerPageRange(int aPageStart, int aPageEnd)
    {
        List<EPower> epowerList = new List<EPower>();
        if (m_ParentGrid != null && m_ParentGrid.m_DisplayMerlockPowerTab && m_Color == EPowerColor.NONE)
        {
            // Page numbers are list indices here; for example pages 2..4 give GetRange(2, 3),
            // which throws if the range runs past the end of the list.
            epowerList.AddRange(m_PowerIdList.GetRange(aPageStart, aPageEnd - aPageStart + 1));
        }
        else
        {
            // Page p covers indices p*16 to p*16+15, clipped to the list; for example pages 1..2
            // with 20 powers return indices 16 to 19.
            for (int index1 = aPageStart; index1 <= aPageEnd; ++index1)
            {
                for (int index2 = 0; index2 < 16; ++index2)
                {
                    if (m_PowerIdList.Count > index1 * 16 + index2)
                    {
                        epowerList.Add(m_PowerIdList[index1 * 16 + index2]);
                    }
                }
            }
        }
        return epowerList;
    }
}
