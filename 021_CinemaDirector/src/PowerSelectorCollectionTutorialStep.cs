/*
 * Screen tutorial step that sets which power the selector treats as unlocked, clears the equipped
 * powers, then runs base initialization. Its mission data comes from the MissionStep reference
 * cast to MissionData.
 */
using UnityEngine.UI;
using BelmeZa;

public class PowerSelectorCollectionTutorialStep : ScreenTutorialStep
{
    public EPower PowerToSelect;

    public BelmeZa.RData MissionStep;

    public PowerSelectorCollectionTutorialStep ()
	{

	}

    public override MissionData GetCurrentMissionData()
    {
        // The as cast yields null when the target is not MissionData.
        MissionData data = MissionStep.target as MissionData;
        return data;
    }

    public override void Init()
    {
        // With EPower.NONE, PowerUnlocked keeps whatever value it had before.
        if(PowerToSelect != EPower.NONE)
        {
            PowerSelectorManager.PowerUnlocked = PowerToSelect;
        }
        

        MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();

        base.Init();

        
    }






}
