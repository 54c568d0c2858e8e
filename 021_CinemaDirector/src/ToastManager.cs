/*
 * Shows toasts one at a time. The Add methods translate a title term and a description term when
 * queueing. Each queued GeneralToastData carries the display time and OnToastRemoved as its remove
 * callback. Update shows the next item when nothing is showing and a parent is set, reusing the
 * single GeneralToast made by PrePoolToast. When the toast calls back, it is reset and hidden and
 * the flag is cleared, so the next Update shows the next item.
 */
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Queues toasts and shows them one at a time under the toast screen's parent, once the screen
/// has given one; a toast is shown until its out animation removes it.
/// </summary>
public class ToastManager : MonoSingleton<ToastManager>
{
    public RData m_ToastPrefab;
    public float m_DisplayTime = 3f;

    private readonly Queue<GeneralToastData> m_Toasts = new Queue<GeneralToastData>();
    private Transform m_Parent;
    private GeneralToast m_Toast;
    private bool m_IsShowing;

    /// <summary>
    /// Makes the toast object ahead of the first toast.
    /// </summary>
    public void PrePoolToast()
    {
        // Only one toast object is made per parent, and with no parent nothing is created.
        if (m_Toast == null && m_Parent != null)
        {
            // The prefab target must be a GameObject whose root holds a GeneralToast.
            m_Toast = (Instantiate(m_ToastPrefab.target, m_Parent) as GameObject).GetComponent<GeneralToast>();
            m_Toast.gameObject.SetActive(false);
        }
    }

    public void SetParentDisplay(Transform aParent)
    {
        m_Parent = aParent;
        // Clearing the parent drops the toast reference and the showing flag, so a new object is
        // made under the next parent. The queue is kept.
        if (aParent == null)
        {
            m_Toast = null;
            m_IsShowing = false;
        }
    }

    public void ClearList()
    {
        // Drops queued toasts only; a toast already showing stays.
        m_Toasts.Clear();
    }

    public void AddQuestToast(EQuestType aQuestType)
    {
        // The description term is built from the enum's name, so each quest type needs its own
        // term under "Toast/Quest/".
        AddToast(GeneralToastData.EUiIndexPointer.Quest, "Toast/Quest/Title", "Toast/Quest/" + aQuestType);
    }

    public void AddUnlockZoneToast(EZone aZone)
    {
        AddToast(GeneralToastData.EUiIndexPointer.Zone, "Toast/ZoneUnlocked/Title", "Toast/ZoneUnlocked/" + aZone);
    }

    public void AddFindStudWithSonarToast()
    {
        AddToast(GeneralToastData.EUiIndexPointer.Sonar, "Toast/Sonar/Title", "Toast/Sonar/StudFound");
    }

    public void AddFindAllStudWithSonarToast()
    {
        AddToast(GeneralToastData.EUiIndexPointer.Sonar, "Toast/Sonar/Title", "Toast/Sonar/AllStudsFound");
    }

    public void AddShopToast()
    {
        AddToast(GeneralToastData.EUiIndexPointer.Shop, "Toast/Shop/Title", "Toast/Shop/NewItems");
    }

    private void AddToast(GeneralToastData.EUiIndexPointer aPanel, string aTitleTerm, string aDescriptionTerm)
    {
        // Text is translated when queued, so a later language change does not alter toasts already
        // waiting.
        m_Toasts.Enqueue(new GeneralToastData
        {
            m_TitleText = LocalizationManager.GetTermTranslation(aTitleTerm),
            m_DescriptionText = LocalizationManager.GetTermTranslation(aDescriptionTerm),
            m_UiIndexPointer = aPanel,
            m_DisplayTimeMaximum = m_DisplayTime,
            m_RemoveCallback = OnToastRemoved
        });
    }

    private void Update()
    {
        // Toasts added before SetParentDisplay wait in the queue until a parent is given.
        if (!m_IsShowing && m_Parent != null && m_Toasts.Count > 0)
        {
            PrePoolToast();
            m_IsShowing = true;
            m_Toast.gameObject.SetActive(true);
            // Reset runs before SetContent and SetInitialized on every show, so the reused object
            // starts clean for each toast.
            m_Toast.Reset();
            m_Toast.SetContent(m_Toasts.Dequeue());
            m_Toast.SetInitialized();
        }
    }

    private void OnToastRemoved(GeneralToast aToast)
    {
        aToast.Reset();
        aToast.gameObject.SetActive(false);
        m_IsShowing = false;
    }
}
