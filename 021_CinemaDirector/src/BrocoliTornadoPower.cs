/*
 * Casts the Brocoli Tornado power. Cast loads the power's data, registers it and asks the caster
 * to cast, passing UnleashPower as the callback. UnleashPower then tells the activation manager
 * the power is done at once, and ManagePowerDone raises OnPowerDone after the base handling.
 */
using UnityEngine;

public class BrocoliTornadoPower : Power
{
	private BrocoliTornadoData mTypedPowerData;
	public BrocoliTornadoPower ()
	{
	}
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BROCOLI_TORNADO) as BrocoliTornadoData;
		
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(EPower.BROCOLI_TORNADO, this.UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		base.ManagePowerDone (a_IsPowerCanceled);
		
		OnPowerDone();
	}
	
}
