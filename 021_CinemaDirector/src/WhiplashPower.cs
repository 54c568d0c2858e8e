/*
 * Whiplash power. Casting hands the caster a callback. When the power is unleashed, that callback
 * plays the power sound, spawns the whips effect at this object's position and initializes its
 * Whips component, which does the per-enemy work. When the power ends, the whips are told to clean
 * up.
 */
using System;

using BelmeZa;

using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

public class WhiplashPower : Power
{
    private WhiplashData mTypedPowerData;
    private Whips mWhips;


    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as WhiplashData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        WhiplashData data = mTypedPowerData;

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_Whiplash");
        
        PlayingFX spell = PlayPowerFX(data.m_Whips, transform.position, Vector3.forward);
        mWhips = spell.GetComponent<Whips>();
        mWhips.Initialize(this);

    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mWhips != null)
        {
            mWhips.OnPowerDone();
        }

        StopAllCoroutines();
    }
}
