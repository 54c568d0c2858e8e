/*
 * Hides this popup whenever CombatManager raises GamePaused and shows it again on GameResumed.
 */
using UnityEngine;
using BelmeZa;

public class TutorialSwitchKnightPopup : UIScreen
{
    private void Awake()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused += Hide;
        MonoSingleton<CombatManager>.Instance.GameResumed += Show;
    }

    /// <summary>
    /// Declared with new, so it hides the base OnDestroy and has to call it explicitly after
    /// unsubscribing.
    /// </summary>
    protected new void OnDestroy()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused -= Hide;
        MonoSingleton<CombatManager>.Instance.GameResumed -= Show;

        base.OnDestroy();
    }

    private void Show()
    {
        gameObject.SetActive(true);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
