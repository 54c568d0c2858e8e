/*
 * Sends a hawk holler wave from just above the caster toward the closest target, passing it the
 * power's color, element and duration. The data type adds no fields, and nothing is cleaned up
 * when the power ends.
 */
using System;
using UnityEngine;
using BelmeZa;

public class HawkHollerData : PowerData
{

}

public class HawkHollerPower: Power
{
    private HawkHollerData mTypedPowerData;

    public override void Cast ()
    {
        mTypedPowerData = mPowerData.SpecificData as HawkHollerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower ()
    {
        base.UnleashPower ();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_HawkHoller");   

        // The wave prefab is the first preload entry, spawned 0.3 units above the caster.
        HawkHollerWave wave = PlayPowerFX(mTypedPowerData.ToPreload[0].Object, mCaster.transform.position + new Vector3(0f,0.3f,0f), CombatEnemyUtil.GetClosestTargetDirection(mCaster), 3f).GetComponent<HawkHollerWave>();
        wave.m_PowerColor = mPowerData.PowerColor;
        wave.m_PowerElement = mPowerData.m_PowerElement;
        wave.Duration = GetDuration();
    }

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {

    }
}
