/*
 * Casts Raptor Bite. The caster calls UnleashPower, which starts the looping sound and plays the
 * activation FX; that FX's RaptorBite component places the traps. When the power finishes, the
 * loop sound is stopped with 3 passed to StopSound.
 */
using BelmeZa;
using UnityEngine;

public class RaptorBitePower : Power
{
    public const float ACTIVATION_DELAY = 1f;
    
    private RaptorBiteData mTypedPowerData;
    
    private PlayingFX m_ActivationFX;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as RaptorBiteData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_loop");
        
        m_ActivationFX = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration());

        m_ActivationFX.GetComponent<RaptorBite>().Init(this, mTypedPowerData, mCaster);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        MonoSingleton<AudioManager>.Instance.StopSound("RaptorBite_loop", 3);
    }
}
