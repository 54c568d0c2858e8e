/// <summary>
/// Casts through the caster with UnleashPower as the callback. UnleashPower asks
/// PowerActivationManager to mark this power done before running the base unleash, and the done
/// handler does nothing.
/// </summary>
public class ChiliConCarnePower : Power
{
    ChiliConCarneData m_TypedPowerData;
    public ChiliConCarnePower()
    {
    }

    public override void Cast()
    {
        m_TypedPowerData = m_TypedPowerData as ChiliConCarneData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        base.UnleashPower();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }
}
