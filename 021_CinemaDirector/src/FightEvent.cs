/*
 * Runs a scripted fight sequence in stages. Launch locks the controlled knight under a
 * top-priority cutscene crowd control and shows the loading transition. Once a screen finishes
 * animating in, Load is called. LoadDone hides the combat HUD and the transition and calls Run,
 * and EventDone notifies listeners.
 */
using System;
using BelmeZa;
using UnityEngine;

public class FightEvent : MonoBehaviour
{
    public event Action OnEventDone;

    public virtual void Launch()
    {
        KnightController knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        knight.GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));
        ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;
        MonoSingleton<LoadingTransitionManager>.Instance.ShowTransition();
    }

    private void OnTransitionInDone(RData aRData, UIScreen aScreen)
    {
        // Unsubscribing first makes the handler fire only once per Launch.
        ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;
        Load();
    }

    public virtual void Load()
    {

    }

    public virtual void LoadDone()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CombatHUD);
        MonoSingleton<LoadingTransitionManager>.Instance.HideTransition();
        Run();
    }
    
    public virtual void Run()
    {
            
    }

    protected virtual void EventDone()
    {
        if (OnEventDone != null)
        {
            OnEventDone();
        }
    }
}
