/*
 * Turns a cast into a repeating roar. Cast reads the power's GorillaRoarData and hands
 * UnleashPower to the caster as the unleash callback. UnleashPower builds the weakness and flee
 * settings once, attaches the casting FX and a looping sound to the caster, then starts MakeRoars.
 * That coroutine loops until ManagePowerDone stops it by name: it plays the head FX, waits, then
 * calls FearEnemies to weaken and frighten the enemies in range. ManagePowerDone also stops the
 * loop sound and removes the weakness effect and the fear from every targetable enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class GorillaRoarPower : Power
{

    //*****************************************//
    private const string APPEAR_SFX = "GorillaRoar_Appear";
    private const string LOOP_SFX = "GorillaRoar_Loop";
    /// <summary>
    /// Crowd-control key used to apply the fear, to check for it and to release it, so all of these
    /// calls must use the same value.
    /// </summary>
    private const string CC_ID = "GorillaFear";
    private const float CAST_FX_LIFETIME = 2.0f;
    private const float HEAD_FX_LIFETIME = 3.0f;
    //*****************************************//
    private GorillaRoarData m_PowerData;
    /// <summary>
    /// Cached waits reused on every pass of the loop; m_RoarCD holds only the part of the cooldown
    /// left after the delay.
    /// </summary>
    private WaitForSeconds m_RoarCD;
    private WaitForSeconds m_RoarDelay;
    private ReceivedDamageModifierEffectData m_WeaknessData;
    private FleeParams m_FleeParams;
    private AudioObject m_LoopSFX;
    //*****************************************//

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as GorillaRoarData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Subtracting the delay makes one full cycle last m_RoarCooldown. With a cooldown of 3 and
        // a delay of 1, the loop waits 1s, roars, then waits 2s, so a roar lands every 3 seconds.
        m_RoarCD = new WaitForSeconds(m_PowerData.m_RoarCooldown - m_PowerData.m_RoarDelay);
        m_RoarDelay = new WaitForSeconds(m_PowerData.m_RoarDelay);
        // Both settings objects are built once here and reused for every enemy on every roar, so
        // FearEnemies depends on UnleashPower having run first.
        m_WeaknessData = new ReceivedDamageModifierEffectData { m_Duration = m_PowerData.m_FearDuration, DamageReduction = m_PowerData.m_WeaknessPercent, m_Caster = mCaster, m_PowerColor = mPowerData.PowerColor, m_StatusClass = typeof(ReceivedDamageModifierEffect) };
        m_FleeParams = new FleeParams { m_Duration = m_PowerData.m_FearDuration, m_FleeRange = m_PowerData.m_FearRange, m_CasterGO = mCaster.gameObject, m_Icon = EFX.FEAR_ICON, m_PoolName = "Power"};
        PlayingFX castFX = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, CAST_FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, CAST_FX_LIFETIME, false);
        castFX.transform.SetParent(mCaster.transform);
        castFX.SetFxColor(m_PowerData.m_CastColors);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform, 1.0f, 0.0f);
        if (m_LoopSFX != null)
        {
            // Clearing the field when the sound finishes lets ManagePowerDone skip stopping a
            // sound that has already ended.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }
        // Started by name so the matching StopCoroutine("MakeRoars") in ManagePowerDone can end
        // this endless loop.
        StartCoroutine("MakeRoars");
    }

    private IEnumerator MakeRoars()
    {
        while (true)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, mCaster.transform, 1.0f, 0.0f);
            PlayingFX headFx = PlayPowerFX(m_PowerData.m_GorillaHeadFX, mCaster.Position, Vector3.zero, HEAD_FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, HEAD_FX_LIFETIME, false);
            headFx.transform.SetParent(mCaster.transform);
            // The head FX plays first, and the fear lands m_RoarDelay later.
            yield return m_RoarDelay;
            FearEnemies();
            yield return m_RoarCD;
        }
    }

    private void FearEnemies()
    {
        List<CharacterController> enemiesInRange = CombatEnemyUtil.FindEnemiesInRange(mCaster.Position, m_PowerData.m_RoarRange);
        for(int i=0; i < enemiesInRange.Count; ++i)
        {
            CharacterController enemy = enemiesInRange[i];
            if (enemy != null)
            {
                ReceivedDamageModifierEffect effectWeakness = enemy.GetComponent<ReceivedDamageModifierEffect>();
                if(effectWeakness == null) //Weakness stacks not extend
                {
                    // AddStatusEffect can return null; the enemy then gets no weakness but is
                    // still feared below.
                    effectWeakness = enemy.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);
                    if(effectWeakness != null)
                    {
                        effectWeakness.Init(m_WeaknessData);
                    }
                }
                
                if(enemy.IsCrowdControlled(CC_ID)) //Crowd control extend
                {
                    // Releasing the fear first and then reapplying it restarts the full
                    // m_FearDuration for an enemy caught by consecutive roars.
                    enemy.ReleaseCrowdControl(CC_ID);
                }
                enemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, mPowerData.PowerColor, m_FleeParams));
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.StopCoroutine("MakeRoars");
        if (m_LoopSFX != null)
        {
            // A canceled power passes 0 to Stop, and a normal end passes 1.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }
        //REMOVE EFFECTS
        List<CharacterController> targets = CombatEnemyUtil.GetTargetableEnemyList();
        // Cleanup covers every targetable enemy, not only those the roars reached. It ends the
        // first ReceivedDamageModifierEffect each enemy carries, whatever added it.
        for (int i = 0; i < targets.Count; i++)
        {
            CharacterController enemy = targets[i];
            ReceivedDamageModifierEffect effectWeakness = enemy.GetComponent<ReceivedDamageModifierEffect>();
            if(effectWeakness != null)
            {
                effectWeakness.EndEffect();
            }
            if(enemy.IsCrowdControlled(CC_ID))
            {
                enemy.ReleaseCrowdControl(CC_ID);
            }
        }
    }
}
