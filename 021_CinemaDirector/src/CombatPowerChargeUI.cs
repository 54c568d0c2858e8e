using UnityEngine.UI;
using BelmeZa;

/// <summary>
/// Icon of a combat power button with its charge meter: PowerFX is the fill image, from empty (0)
/// to full (1).
/// </summary>
public class CombatPowerChargeUI : UnityBehaviour
{
	public GenericPowerIcon PowerImage;
	public Image PowerFX;

	public void SetPower(EPower aPower)
	{
		PowerImage.SetPower(aPower);
	}

	public void Charge(float aCharge)
	{
		PowerFX.fillAmount = aCharge;
	}
}
