/*
 * Keeps static flags for the unlocked power and how it was unlocked.
 */
using BelmeZa;

public class PowerSelectorManager : MonoSingleton<PowerSelectorManager>
{
	public static EPower PowerUnlocked = EPower.NONE;

	public static bool PowerIsRescan;

	public static bool PowerUnlockedFromScanning;
	public static bool PowerUnlockedFromQuest;

	protected override void Init()
	{

	}
}
