/*
 * Backs the encyclopedia screen: it hides the transition when it wakes, routes the device back
 * button to GoBack, starts a scan through CombatTransitionManager, and removes the back-button
 * handler on destroy.
 */
using UnityEngine;
using BelmeZa;

public class EncyclopediaScreen : UIScreen
{
    private void Awake()
    {
        UnityScreenManagerGame.Instance.HideTransition();
        InputManager.Instance.OnBackButtonPressed += OnBackButtonClick;
    }

    public void OnBackButtonClick()
    {
        UnityScreenManagerGame.Instance.GoBack();
    }

    public void OnScanButtonClick()
    {
        CombatTransitionManager.Instance.BeginScan();
    }

    protected void OnDestroy()
    {
        // Unsubscribing stops InputManager from calling back into a destroyed screen.
        InputManager.Instance.OnBackButtonPressed -= OnBackButtonClick;
        base.OnDestroy();
    }
}
