using UnityEngine;
using BelmeZa;
using InControl;

/// <summary>
/// Button disabler that keeps a power icon reference.
/// </summary>
public class TutorialPowerIconDisablerController : ButtonDisablerController
{
    protected PowerIcon m_PowerIcon;
}
