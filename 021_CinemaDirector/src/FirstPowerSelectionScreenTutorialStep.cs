/// <summary>
/// Tutorial screen step that clears the equipped power before the base step initializes.
/// </summary>
public class FirstPowerSelectionScreenTutorialStep : ScreenTutorialStep
{
	
	public FirstPowerSelectionScreenTutorialStep()
	{
		
	}
	
	public override void Init()
	{
		BelmeZa.MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
		base.Init();
	}
}
