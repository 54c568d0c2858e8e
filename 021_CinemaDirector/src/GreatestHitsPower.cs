/*
 * Replays another power after a musical intro. Cast picks the last used power, or else a random
 * equipped one, takes on its colour and extends this power's duration by that power's duration. It
 * then passes UnleashPower to the caster. UnleashPower plays the intro sound and FX and starts
 * CastLastPower, which waits m_MusicFXDuration, adds the chosen power's script to the caster and
 * casts it. ManagePowerDone restores the white colour and the base duration and stops any cast
 * still pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;

public class GreatestHitsPower : Power
{
    private GreatestHitsData mTypedPowerData;
    private PlayingFX mGreatestHits;
    private EPower mLastPower;
    private GenericPowerData m_LastPowerData;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as GreatestHitsData;
        m_LastPowerData = GetLastPowerData();
        if (m_LastPowerData == null)
        {
            // With no power to replay, Cast returns before CastPower, so nothing is unleashed.
            return;
        }
        mPowerData.PowerColor = m_LastPowerData.PowerColor; 
        // Writes into the shared data: a 2s intro plus a 5s power gives 7s. ManagePowerDone sets
        // it back to m_MusicFXDuration.
        mTypedPowerData.Duration = mTypedPowerData.m_MusicFXDuration + m_LastPowerData.SpecificData.Duration;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Power_GreatestHits");
        mGreatestHits = PlayPowerFX(mTypedPowerData.m_GreatestHitsFX, transform.position + transform.forward, Vector3.zero, 0, -1, false);
        mGreatestHits.SetParent(mCaster.transform);
        StartCoroutine(CastLastPower());

    }

    private IEnumerator CastLastPower()
    {
        yield return new WaitForSeconds(mTypedPowerData.m_MusicFXDuration);
        
        // Set just before the replayed power casts; UpdateLastPower clears it again.
        MonoSingleton<PowerActivationManager>.Instance.IsLastPowerActive = true;
        Power lastPower = mCaster.gameObject.AddComponent(m_LastPowerData.m_PowerScriptClass) as Power;
        
        lastPower.SetCaster(mCaster);
        lastPower.SetPowerData(m_LastPowerData);
        lastPower.Cast();
    }

    private GenericPowerData GetLastPowerData()
    {  
        mLastPower = MonoSingleton<PowerActivationManager>.Instance.LastUsedPower;
        if (mLastPower == EPower.NONE)
        {
            mLastPower = GetRandomPower();
            if (mLastPower == EPower.NONE)
            {
                return null;
            }
            // A random pick is written back as LastUsedPower.
            MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = mLastPower;
        }
        return PowerUtil.GetPowerData(mLastPower);
    }
    private EPower GetRandomPower()
    {
        int randomIndex;
        ReadOnlyCollection<EPower> powerList = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        List<EPower> filteredPowerList = new List<EPower>();
        foreach (EPower power in powerList)
        {
            // Leaves out this power and Merlok powers, so the replay can never pick GREATEST_HITS
            // itself.
            if (power != EPower.GREATEST_HITS && !PowerUtil.IsMerlokPower(PowerUtil.GetPowerData(power), false))
            {
                filteredPowerList.Add(power);
            }
        }
        if (filteredPowerList.Count == 0)
        {
            return EPower.NONE;
        }
        // The integer Random.Range excludes its upper bound, so the index always falls inside the
        // filtered list.
        randomIndex = Random.Range(0, filteredPowerList.Count);
        return filteredPowerList[randomIndex];
    }

    private void ResetDuration(float aDuration)
    {
        mTypedPowerData.Duration = aDuration;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mPowerData != null)
        { 
            mPowerData.PowerColor = EPowerColor.WHITE;
        }
        if(mTypedPowerData != null)
        {
            ResetDuration(mTypedPowerData.m_MusicFXDuration);
        }
        // If this runs before the intro wait ends, the chosen power is never cast.
        base.StopAllCoroutines(); 
    }

    public override void UpdateLastPower(EPower aPower)
    {
        MonoSingleton<PowerActivationManager>.Instance.IsLastPowerActive = false;
    }
}
