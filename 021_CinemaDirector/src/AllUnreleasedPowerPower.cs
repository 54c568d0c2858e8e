/**
 * Power that could be anything. The power could do any number of things and
 * you hand over to the activation manager when it is done.
 **/
public class AllUnreleasedPowerPower : Power
{
	// The specific power data for this power
	private AllUnreleasedPowerData mTypedPowerData;
	
	public AllUnreleasedPowerPower() : base()
	{
	}
	
	public override void Cast()
	{
		// The cast assumes the data registered for this power is an AllUnreleasedPowerData;
		// otherwise the field becomes null.
		mTypedPowerData = PowerUtil.GetPowerData(EPower.ALL_UNRELEASED_POWER).SpecificData as AllUnreleasedPowerData;
		SetPowerData(mTypedPowerData);
		// UnleashPower is passed as the callback the caster invokes when the cast goes off.
		mCaster.CastPower(EPower.ALL_UNRELEASED_POWER, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		// Only call this if the Power has fully unleashed and is no longer
		// active. If your power could be canceled midway through its animation
		// for some reason, you should override ManagePowerDone() instead and
		// let it handle telling the PowerActivationManager this.
		PowerActivationManager.Instance.ForcePowerDone(mTypedPowerData.GenericData.PowerID);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Do any additional clean up on the player that is associated with
		// this power
	}
}
