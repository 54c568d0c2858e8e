/*
 * Shows one equipment slot's level as text and passes the progression data on to the current tier
 * view; a level-up object lights only when the shown level changes during a non-quiet update.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;


public class KnightEquipmentSlotProgressionView : MonoBehaviour
{
    public KnightEquipmentCurrentTierProgressionView CurrentTierProgression;

    public ParticleSystem UpgradeEffect;
    public TextMeshProUGUI ItemLevelLabel;
    public GameObject ItemLevelUpgradeFX;

    public void UpdateDisplay(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        // The label shows the level; each level is one tier of the slot.
        string newLvl = aProgressionData.Level.ToString();
        if (ItemLevelUpgradeFX != null)
        {
            // Compared before the label is overwritten below; a quiet update or an unchanged level
            // switches the object off.
            if (newLvl != ItemLevelLabel.text && !aQuietImmediateUpdate)
            {
                ItemLevelUpgradeFX.SetActive(true);
            }
            else
            {
                ItemLevelUpgradeFX.SetActive(false);
            }
        }

        ItemLevelLabel.text = aProgressionData.Level.ToString();

        CurrentTierProgression.UpdateProgressionDisplay(aProgressionData, aQuietImmediateUpdate);
    }

    public void PlayUpgradeEffect()
    {
        if (UpgradeEffect != null)
        {
            // Stopping first makes an already playing effect restart from its beginning.
            UpgradeEffect.Stop();
            UpgradeEffect.Play();
        }
    }
}
