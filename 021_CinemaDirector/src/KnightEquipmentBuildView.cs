/*
 * Shows the progress of an equipment build. Show stores the progression data, resets the bar,
 * activates the view and starts the build sound. While active, Update copies UpgradeTimer.Progress
 * into the bar fill and a whole-number percent label each frame. Hide deactivates the view and
 * stops the sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KnightEquipmentBuildView : MonoBehaviour
{
    public ImageIgloo ProgressBar;
    public TextMeshProUGUI PercentLabel;

    /// <summary>
    /// Tracks the sound so that repeated Show or Hide calls never start or stop it twice.
    /// </summary>
    private bool m_BuildSFXOngoing = false;

    KnightEquipmentProgressionData mProgression;

    public void Show(KnightEquipmentProgressionData aProgression)
    {
        mProgression = aProgression;
        ProgressBar.fillAmount = 0;
        gameObject.SetActive(true);
        SetBuildSFXActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
        SetBuildSFXActive(false);
    }

    public void Update()
    {
        if (mProgression != null)
        {
            // The cast truncates, so a Progress of 0.456 shows "45%".
            int rPercentAmount = (int)(mProgression.UpgradeTimer.Progress * 100);
            ProgressBar.fillAmount = mProgression.UpgradeTimer.Progress;
            PercentLabel.text = rPercentAmount + "%";
        }
    }

    private void SetBuildSFXActive(bool aActive)
    {
        if(aActive && !m_BuildSFXOngoing)
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("BuildSFX");
            m_BuildSFXOngoing = true;
        }
        else if (!aActive && m_BuildSFXOngoing)
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound("BuildSFX");
            m_BuildSFXOngoing = false;
        }
    }
}
