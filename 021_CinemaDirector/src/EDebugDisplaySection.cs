/// <summary>
/// Debug display sections; None is 0 and Total (12) follows the last section.
/// </summary>
public enum EDebugDisplaySection
{
	None = 0,
	System,
	Time,
	KnightEquipmentInfo,
	CombatInfo,
	GeneralDebug,
	Video,
	LegoID,
	Tutorial,
	BrightnessDebug,
	PowerDebug,
	MemoryProfiler,	
	Total
}
