/*
 * Extends ButtonDisablerController with only a protected PowerSelectorSlot field.
 */
using UnityEngine;
using BelmeZa;

public class TutorialPowerSelectorSlotDisablerController : ButtonDisablerController
{
    protected PowerSelectorSlot m_Slot;
}
