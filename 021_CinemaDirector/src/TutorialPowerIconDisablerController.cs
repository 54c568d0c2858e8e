/*
 * Extends ButtonDisablerController with only a protected PowerIcon field.
 */
using UnityEngine;
using BelmeZa;

public class TutorialPowerIconDisablerController : ButtonDisablerController
{
    protected PowerIcon m_PowerIcon;
}
