/*
 * Casts the mouse trap power. Cast stores the typed settings and asks the caster to cast, which
 * later calls UnleashPower. UnleashPower spawns an inner ring of healing cheeses and an outer ring
 * of traps around the caster, each dropped from m_FallHeight, and passes each one its settings
 * through Init.
 */
using BelmeZa;
using UnityEngine;

public class MouseTrapPower : Power
{
    private MouseTrapData mTypedPowerData;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as MouseTrapData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        SpawnCheeses();
        SpawnTraps();
    }

    /// <summary>
    /// No references to spawned objects are kept, so there is nothing to release here.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
      //No code
    }

    private void SpawnCheeses()
    {
        // Objects are spread evenly: with m_CheeseNumber = 5 the step is 72°, so cheese i = 3 is
        // turned 216° around the caster's up axis before being pushed out along its new forward.
        float anAngle = 360.0f / mTypedPowerData.m_CheeseNumber;

        for (int i = 0; i < mTypedPowerData.m_CheeseNumber; i++)
        {
            PlayingFX fx = PlayPowerFX(mTypedPowerData.m_CheeseFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
            // The FX starts at the caster's position, so RotateAround only changes its facing; the
            // two world-space translations then move it m_InsideDistance outward and m_FallHeight
            // up.
            fx.transform.RotateAround(mCaster.transform.position, mCaster.transform.up, anAngle * i);
            fx.transform.Translate(fx.transform.forward * mTypedPowerData.m_InsideDistance, Space.World);
            fx.transform.Translate(fx.transform.up * mTypedPowerData.m_FallHeight, Space.World);
            // The facing is replaced after placement, so only the position keeps the ring angle.
            fx.transform.eulerAngles = new Vector3(270.0f, 0.0f, 0.0f);

            fx.GetComponent<Cheese>().Init(mTypedPowerData, mCaster, i);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Falling_SFX", fx.transform, 1.0f, 0);
        }
    }

    private void SpawnTraps()
    {
        // Same even spread as the cheeses, but at m_OutsideDistance and with the trap's facing
        // left as rotated.
        float anAngle = 360.0f / mTypedPowerData.m_TrapNumber;

        for (int i = 0; i < mTypedPowerData.m_TrapNumber; i++)
        {
            PlayingFX aFX = PlayPowerFX(mTypedPowerData.m_TrapFX, mCaster.transform.position, Vector3.zero, 0.0f, -1.0f);
            aFX.transform.RotateAround(mCaster.transform.position, mCaster.transform.up, anAngle * i);
            aFX.transform.Translate(aFX.transform.forward * mTypedPowerData.m_OutsideDistance, Space.World);
            aFX.transform.Translate(aFX.transform.up * mTypedPowerData.m_FallHeight, Space.World);
            aFX.GetComponent<MouseTrap>().Init(mTypedPowerData, mCaster, i);
        }
    }
}
