/*
 * Extends ButtonDisablerController with only a protected CanvasGroup field.
 */
using UnityEngine;

public class TutorialPowerDropDisablerController : ButtonDisablerController
{
    protected CanvasGroup m_CanvasGroup;
}
