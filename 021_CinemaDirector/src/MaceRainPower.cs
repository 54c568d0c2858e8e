/*
 * After the cast animation, runs a coroutine that spawns a launcher FX on the caster and then
 * drops maces around the caster; the damage is handled by MaceRainMace. The launcher sits at a
 * fixed offset from the caster. After 1 s a sound plays, and 3 s later m_MaceCount maces spawn 0.5
 * s apart at random points that GetRandomZoneTarget picks within m_RainDiameter. With the default
 * of 5, the first mace appears 4 s after unleash and the last at 6 s. ManagePowerDone has no
 * cleanup to do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MaceRainPower : Power
{
    private MaceRainData mTypedPowerData;
	private PlayingFX m_Gun;

	/// <summary>
	/// This is called by powerInterpreter when a caster cast this power
	/// </summary>
	public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as MaceRainData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        StartCoroutine(SpawnFireBall());
    }

    IEnumerator SpawnFireBall()
    {
        m_Gun = PlayPowerFX(mTypedPowerData.m_Activate, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        m_Gun.transform.parent = mCaster.transform;
        // Parented to the caster at a fixed local offset, so the launcher moves with the caster.
        m_Gun.transform.localPosition = new Vector3(1.2f, 1.9f, -1f);
        // 270 degrees on X with the caster's yaw aims the launcher along the caster's heading.
        m_Gun.transform.eulerAngles = new Vector3(270f, mCaster.transform.eulerAngles.y, 0f);

        yield return new WaitForSeconds(1f);

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_MaceRain");

        yield return new WaitForSeconds(3f);

        for (int i = 0; i < mTypedPowerData.m_MaceCount;++i )
        {
            PlayingFX ball = PlayPowerFX(mTypedPowerData.m_Maceball, CombatEnemyUtil.GetRandomZoneTarget(mCaster, mTypedPowerData.m_RainDiameter, (int)LayerMaskConstants.ENEMY), Vector3.zero, 0f, -1f, false);
            MaceRainMace mace = ball.GetComponent<MaceRainMace>();
            // Each mace needs the data and the caster before it lands, because its trigger reads
            // both.
            mace.Init(mTypedPowerData, mCaster);

            yield return new WaitForSeconds(0.5f);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
	}
}
