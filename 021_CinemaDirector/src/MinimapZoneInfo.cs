/*
 * On wake, shows either the locked or the unlocked visual for one zone and sets its upper-cased
 * localized name. During the PopupShop onboarding step Aurumville is shown as unlocked, matching
 * WorldMinimapPopup.OnZoomIn, which forces Aurumville open at that step.
 */
using BelmeZa;
using TMPro;
using UnityEngine;

public class MinimapZoneInfo : MonoBehaviour
{
    public EZone m_Zone;
    public TextMeshProUGUI m_ZoneName;
    public GameObject m_Locked;
    public GameObject m_Unlocked;
    public LocalizationID m_NameLocId;

    private void Awake()
    {
        bool zoneStatus = ProgressionManager.Instance.ZoneProgression.IsZoneUnlocked(m_Zone);

        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupShop
            && m_Zone == EZone.Aurumville)
        {
            zoneStatus = true;
        }

        m_Locked.SetActive(!zoneStatus);
        m_Unlocked.SetActive(zoneStatus);
        m_ZoneName.text = m_NameLocId.Text.ToUpper();
    }
}
