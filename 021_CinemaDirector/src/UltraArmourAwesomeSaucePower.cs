/*
 * Casts the orb power. After its start sounds it builds a new orb holder on the caster, and half a
 * second later it subscribes to the caster's hits. Each hit uses one orb, heals the caster and
 * shows a glow, and once no orbs are listed it forces the power done. On normal completion the
 * holder is destroyed after a wait, and on cancel it is destroyed at once.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class UltraArmourAwesomeSaucePower : Power
{
    private UltraArmourAwesomeSauceData mTypedPowerData = null;
    private UltraArmourAwesomeSauceOrbContainer mOrbContainer;
    private AudioObject mLoopSfx;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as UltraArmourAwesomeSauceData;
        mCaster.CastPower(mPowerData.PowerID, () => UnleashPower(), null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_UltraArmourAwesomeSauce");
        mLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_LoopSfxLinkage);
        if (null != mLoopSfx)
        {
            mLoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                mLoopSfx = null;
            });
        }

        AddOrbOnKnight();
    }

    private void AddOrbOnKnight()
    {
        GameObject orbContainerObject = new GameObject("UltraArmourAwesomeSaucePower");
        mOrbContainer = orbContainerObject.AddComponent<UltraArmourAwesomeSauceOrbContainer>();
        mOrbContainer.Init(mTypedPowerData, mCaster.transform);
        // The delay means hits in the first 0.5 s use no orb, even though the first orb spawns
        // during Init.
        StartCoroutine(WaitAndContinueSequence());
    }

    private IEnumerator WaitAndContinueSequence()
    {
        yield return new WaitForSeconds(0.5f);

        mCaster.OnReceiveHit += OnReceiveHit;
    }

    private void OnReceiveHit(HitData aHitData)
    {
        GiveOneOrbToKnight();
        // Checked after the orb is used, so the hit that takes the last listed orb ends the power.
        if (mOrbContainer.OrbCount == 0)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    private void GiveOneOrbToKnight()
    {
        mOrbContainer.UseOneOrb();
        // The heal is HealthPercentByOrb passed through GetEffect, once for each hit.
        mCaster.Heal(GetEffect(mTypedPowerData.HealthPercentByOrb), mPowerData.m_PowerElement, mPowerData.PowerColor);
        mCaster.AddGlowEffect(false, 1f, Color.blue, 1f, 1f);
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("UltraArmourAwesomeSauce_GiveHP_SFX", transform, 1f, 0f, 0f);
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopAllCoroutines();
        if (mCaster != null)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
        }

        if (mLoopSfx != null)
        {
            mLoopSfx.Stop();
            mLoopSfx = null;
        }

        if (mOrbContainer)
        {
            mOrbContainer.ManagePowerDone(aIsPowerCanceled);
        }

        if (!aIsPowerCanceled)
        {
            // Run on CoroutineManager, so the wait is not ended by this component's
            // StopAllCoroutines above.
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine("CheckEffectDone");
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(CheckEffectDone());
        }
        else
        {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine("CheckEffectDone");
            if (mOrbContainer != null)
            {
                // The orbs already got their cancel call above, and the holder goes with any orbs
                // still parented to it.
                UnityEngine.Object.Destroy(mOrbContainer.gameObject);
            }
        }
    }

    private IEnumerator CheckEffectDone()
    {
        // Leaves the loop when no orb has been used (the list is back at OrbCount) or when the
        // most recently used orb reports done. It then destroys the holder.
        while (mOrbContainer.OrbCount < mTypedPowerData.OrbCount && mOrbContainer.IsDone == false)
        {
            yield return null;
        }

        UnityEngine.Object.Destroy(mOrbContainer.gameObject);
    }
}
