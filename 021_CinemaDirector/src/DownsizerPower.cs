/*
 * Shrinks the enemies returned by CombatEnemyUtil.GetTargetableEnemyList for the power's duration
 * and gives each a received-damage modifier. Cast passes UnleashPower to the caster as a callback.
 * UnleashPower fills one shared ShrinkEffectData, plays an activation effect on the caster, takes
 * a snapshot of the enemy list and starts two coroutines. One applies the shrink and the modifier
 * after a fixed delay. The other plays grow-back effects near the end of the duration and then
 * forces the power to finish. ManagePowerDone stops both coroutines and ends the effects early
 * only when the power is canceled.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class DownsizerPower : Power
{
    /// <summary>
    /// Seconds WaitAndApplyEffects waits before the shrink, the damage modifier and the shrink
    /// visuals are applied.
    /// </summary>
    private const float SHRINK_DELAY = 0.8f;
    private const float ACTIVATION_LIFETIME = 3;
    private const string ACTIVATION_SOUND = "DownSizer_SFX";
    private const string GROW_SOUND = "DownSizer_V2_SFX";
    private const string WARNING_SOUND = "DownSizer_Warning_SFX";

    private DownsizerData m_TypedPowerData;

    /// <summary>
    /// Filled once at unleash and read by both coroutines and GrowBackEnemies, so an enemy that
    /// appears later is never shrunk.
    /// </summary>
    private List<CharacterController> m_EnemiesToHit;
    /// <summary>
    /// One instance is shared by every enemy, and m_Target is overwritten just before each Init
    /// call.
    /// </summary>
    private ShrinkEffectData m_Data;

    public override void Cast()
    {
        // The as-cast yields null if the specific data is not a DownsizerData.
        m_TypedPowerData = mPowerData.SpecificData as DownsizerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Data = new ShrinkEffectData();

        m_Data.m_Duration = GetDuration();
        m_Data.m_ScaleMultiplier = m_TypedPowerData.m_EnemyShrinkScale;
        m_Data.m_ScaleSpeed = m_TypedPowerData.m_ScaleSpeed;
        m_Data.m_Delay = m_TypedPowerData.m_ShrinkGrowthDelay;
        m_Data.m_SoundToPlay = GROW_SOUND;
        m_Data.m_IsKnight = false;

        m_Data.m_StatusClass = typeof (ShrinkEffect);
        m_Data.m_PowerColor = mPowerData.PowerColor;
        m_Data.m_PowerElement = mPowerData.m_PowerElement;

        //Play activation effect
        PlayingFX activationFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, ACTIVATION_LIFETIME + m_TypedPowerData.m_WaitingTimeFadeParticules, ACTIVATION_LIFETIME);
        activationFX.transform.parent = mCaster.transform;

        // The list is taken now, at unleash, and not after the shrink delay.
        GetEnemiesOnScreen();
        StartCoroutine(WaitAndApplyEffects());

        StartCoroutine(WaitAndSpawnGrowBackFX());
    }

    private void GetEnemiesOnScreen()
    {
        m_EnemiesToHit = CombatEnemyUtil.GetTargetableEnemyList();
    }


    private void ApplyEffectsToEnemies()
    {
        //Play the activation sound
        if(m_EnemiesToHit.Count > 0)
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, mCaster.transform, 1, 0);


        for (int i = 0; i < m_EnemiesToHit.Count; ++i)
        {
            // Immunity skips only the shrink visual. The shrink and the modifier are still
            // requested below, and AddStatusEffect may then return null.
            if (!m_EnemiesToHit[i].IsImmuneToColor(mPowerData.PowerColor))
            {
                PlayingFX shrink = PlayPowerFX(m_TypedPowerData.m_ShrinkFX, m_EnemiesToHit[i].transform.position, Vector3.zero, 1 + m_TypedPowerData.m_WaitingTimeFadeParticules, 1);
                shrink.transform.parent = m_EnemiesToHit[i].transform;
            }

            ApplyShrinkToEnemies(m_EnemiesToHit[i]);
            ApplyDamageReceiveModifier(m_EnemiesToHit[i]);
        }
    }

    private void ApplyShrinkToEnemies(CharacterController aEnemy)
    {
        // A null result means no effect was added, and the shared data is left untouched.
        ShrinkEffect shrinkEffect = aEnemy.AddStatusEffect<ShrinkEffect>(mPowerData.PowerColor);

        if (shrinkEffect != null)
        {
            m_Data.m_Target = aEnemy;
            shrinkEffect.Init(m_Data);
        }
    }

    private void ApplyDamageReceiveModifier(CharacterController aEnemy)
    {
        ReceivedDamageModifierEffect modifierEffect = aEnemy.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);

        if (modifierEffect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.m_Duration = GetDuration();
            // DamageReduction is GetEffect applied to the percentage, and the flat amount is set
            // separately from m_FlatBaseDamage.
            data.DamageReduction = GetEffect(m_TypedPowerData.m_AttackPowerPErcent);
            data.mFlatDamage = m_TypedPowerData.m_FlatBaseDamage;
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            modifierEffect.Init(data);
        }
    }

    private IEnumerator WaitAndSpawnGrowBackFX()
    {
        // Waits until the last fraction of the duration. For example, a duration of 10 with a
        // warning delay of 0.2 waits 10 - 2 = 8 seconds.
        yield return new WaitForSeconds(GetDuration()-GetDuration() * m_TypedPowerData.m_WarningSpawnDelay);

        //Play the warning sound
        if(m_EnemiesToHit.Count > 0)
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(WARNING_SOUND, mCaster.transform, 1, 0);


        for (int i = 0; i < m_EnemiesToHit.Count; ++i)
        {
            // The Unity bool check skips enemies destroyed since the snapshot.
            if (m_EnemiesToHit[i] && !m_EnemiesToHit[i].IsImmuneToColor(mPowerData.PowerColor))
            {
                PlayingFX grow = PlayPowerFX(m_TypedPowerData.m_GrowFX, m_EnemiesToHit[i].transform.position, Vector3.zero, 1 + m_TypedPowerData.m_WaitingTimeFadeParticules, 1);
                grow.transform.parent = m_EnemiesToHit[i].transform;
            }
        }

        // Waits as long as the grow effects were given (1 plus the fade time) before ending the
        // power.
        yield return new WaitForSeconds(1 + m_TypedPowerData.m_WaitingTimeFadeParticules);

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private IEnumerator WaitAndApplyEffects()
    {
        yield return new WaitForSeconds(SHRINK_DELAY);
        ApplyEffectsToEnemies();
    }

    /// <summary>
    /// Ends whatever ShrinkEffect and ReceivedDamageModifierEffect components are found on each
    /// snapshotted enemy.
    /// </summary>
    private void GrowBackEnemies()
    {
        if (m_EnemiesToHit != null)
        {
            for (int i = 0; i < m_EnemiesToHit.Count; ++i)
            {
                if (m_EnemiesToHit[i])
                {
                    ShrinkEffect shrink = m_EnemiesToHit[i].GetComponent<ShrinkEffect>();
                    ReceivedDamageModifierEffect damageModifier = m_EnemiesToHit[i].GetComponent<ReceivedDamageModifierEffect>();
                    if (shrink != null)
                    {
                        shrink.EndEffect();
                    }
                    if (damageModifier != null)
                    {
                        damageModifier.EndEffect();
                    }
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // If this runs within SHRINK_DELAY of unleash, the effects are never applied because their
        // coroutine is stopped.
        base.StopAllCoroutines();
        // On normal completion, the effects are left to run out on their own duration.
        if (a_IsPowerCanceled)   GrowBackEnemies();
    }
}
