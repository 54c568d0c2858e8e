using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

/// <summary>
/// The combat HUD's power buttons, one CombatPowerUI per equipped power slot.
/// </summary>
public class CombatPowerHUD : MonoBehaviour
{
    public List<CombatPowerUI> PowerUI = new List<CombatPowerUI>();

    [HideInInspector]
    public bool m_PowerButtonsLocked;

    /// <summary>
    /// Gives each button the power equipped in its slot (loaded by CombatLoader before the HUD).
    /// </summary>
    private void Start()
    {
        ReadOnlyCollection<EPower> lEquippedPowers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        for (int i = 0; i < PowerUI.Count && i < lEquippedPowers.Count; ++i)
        {
            if (lEquippedPowers[i] != EPower.NONE)
            {
                PowerUI[i].SetPower(PowerUtil.GetPowerData(lEquippedPowers[i]));
            }
        }
    }

    /// <summary>
    /// Locks or unlocks the button at aIndex, or every button when aIndex is -1.
    /// </summary>
    public void SetPowerButtonsLocked(bool aLocked, int aIndex = -1)
    {
        if (aIndex < 0)
        {
            m_PowerButtonsLocked = aLocked;
        }
        for (int i = 0; i < PowerUI.Count; ++i)
        {
            if ((aIndex < 0 || aIndex == i) && PowerUI[i] != null)
            {
                PowerUI[i].IsLocked = aLocked;
            }
        }
    }
}
