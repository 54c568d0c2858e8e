/*
 * Changes power progression through ProgressionManager.PowerProgressionManager and PowerUtil:
 * unlocking, setting XP, mastering, clearing, fake scans and debug flags. Three input fields take
 * typed power IDs and a colour code. Numeric IDs are parsed with Int32.Parse and cast to EPower,
 * so that text must be an integer.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using BelmeZa;

public class PowerCheatsPanel : CheatSectionPanel
{
	/// <summary>
	/// Typed power IDs and a colour code, read only when their buttons are pressed.
	/// </summary>
	public	InputField	CurrentPowerId;
	public	InputField	AddColorImmunityText;
	public  InputField	FakeScanPowerId;

	public void UnlockAllPowers()
	{
		List<GenericPowerData> powersToUnlock = PowerUtil.GetAllPower();
		foreach (GenericPowerData power in powersToUnlock)
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(power.PowerID);
			// Each power is unlocked and then has its date-time unlock forced, so it is usable
			// straight away.
			ProgressionManager.PowerProgressionManager.ForceDateTimeUnlock(power.PowerID);
		}
	}

	public void ClearPowers()
	{
		ProgressionManager.PowerProgressionManager.ClearProgression();
		// After progression is cleared, this one power is scanned at 0, so it is the only power
		// left scanned.
		ProgressionManager.PowerProgressionManager.ScanPower(EPower.STRONGHOLD_OF_RESOLUTION, 0);
	}

	public void UnlockAllPowersBypassingRelease()
	{
		// The flag is set before the list is fetched and is left set afterwards, so later
		// PowerUtil calls also see it.
		PowerUtil.ByPassReleaseDate = true;
		List<GenericPowerData> powersToUnlock = PowerUtil.GetAllPowersRegardlessOfRelease();
		foreach (GenericPowerData power in powersToUnlock)
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(power.PowerID);
			ProgressionManager.PowerProgressionManager.ForceDateTimeUnlock(power.PowerID);
		}
	}

	public void MakeAllPowerScannable()
	{
		PowerUtil.m_CanScanLife = true;
	}

	public void ForceDataTimeUnlock()
	{
		ProgressionManager.PowerProgressionManager.ForceDateTimeUnlock((EPower)System.Int32.Parse(CurrentPowerId.text));
	}

	public void UnlockAllStars()
	{
		List<GenericPowerData> powersToUnlock = PowerUtil.GetAllPower();
		foreach (GenericPowerData power in powersToUnlock)
		{
			// XP is set to 100, not added, so repeated clicks leave every power at the same value.
			ProgressionManager.PowerProgressionManager.SetXPCount(power.PowerID, 100);
		}
	}

	public void MasterAllPowers()
	{
		List<GenericPowerData> powersToUnlock = PowerUtil.GetAllPower();
		foreach (GenericPowerData power in powersToUnlock)
		{
			ProgressionManager.PowerProgressionManager.SetXPCount(power.PowerID, 100);
			var powerProgression = ProgressionManager.PowerProgressionManager.GetProgression(power.PowerID);
			// GetProgression can return null; those powers still get XP 100 but not the mastered
			// flag.
			if (powerProgression != null)
			{
				powerProgression.IsPowerMastered = true;
			}
		}
	}

	public void OnAddColorImmunityClicked()
	{
		// Code 1 gives red, 2 green, 3 blue, 4 white, 5 yellow, and 0 gives NONE; any other text
		// matches no case and does nothing. ToLower has no effect on the digit codes.
		switch (AddColorImmunityText.text.ToLower())
		{
			case "1":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.RED);
				break;

			case "2":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.GREEN);
				break;

			case "3":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.BLUE);
				break;

			case "4":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.WHITE);
				break;

			case "5":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.YELLOW);
				break;

			case "0":
				MonoSingleton<CheatManagerNex>.Instance.AddColorImmunity(EPowerColor.NONE);
				break;
		}
	}

	public void FakePowerScanning()
	{
		// Int32.Parse throws FormatException on non-integer text. Any integer is cast, even one
		// that matches no EPower member.
		EPower id	= (EPower)System.Int32.Parse(FakeScanPowerId.text);
		ProgressionManager.PowerProgressionManager.ScanPower(id, 0);
	}

	public void FakeForbiddenPowerScanning()
	{
		// Only sets the flag; its effect lives in PowerProgressionManager.
		ProgressionManager.PowerProgressionManager.FAKE_FORBIDDEN_SCAN_HACK = true;
	}

	public void ActivatePowerChargingButton()
	{
		// Turned off again by DeactivatePowerChargingButton.
		ProgressionManager.PowerProgressionManager.m_DebugNexPowerButtonActivate = true;
	}

	public void DeactivatePowerChargingButton()
	{
		ProgressionManager.PowerProgressionManager.m_DebugNexPowerButtonActivate = false;
	}
}
