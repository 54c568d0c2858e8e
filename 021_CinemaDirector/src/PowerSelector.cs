/*
 * Opens the power loadout screen: on start it fills the slots from the equipped powers and
 * registers the back button, and a click on a slot opens the collection screen for that slot's
 * index. Back returns to the world map and its music only in the state the existing check allows.
 */
using BelmeZa;
using ObreVik;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class PowerSelector : UIScreen 
{
    public VirtualScrollList m_PowerScrollList;
    public List<PowerSelectorSlot> m_PowerSlotList = new List<PowerSelectorSlot>();

    private void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();

        const bool dontPlayTouchpoint = true;

        ReadOnlyCollection<EPower> equippedPowers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        for (int i = 0; i < equippedPowers.Count; i++)
        {
            // Equipped powers beyond the slot count, and empty entries, are skipped, leaving those
            // slots unchanged.
            if (i < m_PowerSlotList.Count && equippedPowers[i] != EPower.NONE)
            {
                m_PowerSlotList[i].SetPower(equippedPowers[i], dontPlayTouchpoint);
            }
        }
        // An empty first equipped entry makes slot 0 show STRONGHOLD_OF_RESOLUTION instead.
        if (equippedPowers[0] == EPower.NONE)
        {
            m_PowerSlotList[0].SetPower(EPower.STRONGHOLD_OF_RESOLUTION, dontPlayTouchpoint);
        }

        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnClickBack);
    }

    public void OnClickBack()
    {
        // Back works only after the power selection onboarding step is done and while no video
        // plays.
        if (MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection) && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {
            // The handler is removed before the level changes; OnDestroy removes it as well.
            MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickBack);
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap);
            //change music
            MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap);
        }
    }

    protected void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickBack);
        base.OnDestroy();
    }

    public void OnPowerClicked(int aPowerIndex)
    {
        // The slot index is the only parameter handed to the collection screen.
        object[] lParams = { aPowerIndex };
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.PowerSelectorCollection, lParams, false);
    }
}
