/*
 * Runs an electric aura that repeatedly shocks every target within range of its caster, and the
 * caster can be a knight or an enemy. Cast picks the caster and the damage ratio. UnleashPower
 * builds the hit, damage-over-time and stun data, then starts AlternateCurrent, which plays the
 * intro effects and then loops. On every shock interval the loop calls ApplyOrRemoveShockOnAll,
 * which ends the damage-over-time on targets in range and applies it again. Once a target's stacks
 * reach the maximum, the damage-over-time hit callback stuns it. ManagePowerDone stops the loop,
 * the looping sound and the laugh trigger, and ends the damage-over-time it left on targets.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThunderingThrashPower : Power
{
    private const  string APP       = "Appear_SFX";
    private const  string SHOCK     = "Hit_SFX";
    private const  string LOOP      = "Loop_SFX";
    private const  string LOLING    = "Laugh_SFX";
    private const  string LOL       = "Laugh";
    /// <summary>
    /// Lifetime in seconds of each short electrocute, lightning and smoke effect. The shock-burst
    /// effect uses the full power duration instead.
    /// </summary>
    private const  float  SHOCK_DURATION = 2f;
    /// <summary>
    /// Multiplies the attack power percent. Cast sets it to 1 for a knight caster or to
    /// m_BossDmgRatio for an enemy caster, and only InitialiseData reads it.
    /// </summary>
    private        float              m_DmgRatio;
    private        HitData            m_HitData;
    private        DamageOverTimeData m_DoTData;
    private        ThunderingThrashData m_Data;
    private        AudioObject          m_LoopSFX;
    private        CharacterController       m_PowerCaster;
    /// <summary>
    /// Targets found on the latest shock pass. For an enemy caster these are knights found through
    /// the knight layer mask, not enemies.
    /// </summary>
    private        List<CharacterController> m_EnemiesList;
    private        StatusEffectData          m_StunData;
    private        WaitForSeconds            m_ShockDelay;
    private        ThunderingThrashHead      m_Head;
    private        PlayingFX                 m_ShockIcon;

    public override void Cast()
    {
        m_Data = (this.mPowerData).SpecificData as ThunderingThrashData;
        /// The CASTER is a Knight
        if (mCaster != null)
        {
            m_PowerCaster = mCaster;
            m_DmgRatio = 1;
            // UnleashPower is handed to the knight's cast as its callback.
            mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        }
        else
        {
            // With no knight caster, mEnemyCaster becomes the caster and the power is activated
            // through PowerActivationManager. This branch does not call UnleashPower itself.
            m_PowerCaster = mEnemyCaster;
            PowerActivationManager.Instance.ActivatePower(mPowerData.PowerID, GetDuration(), false);
            m_DmgRatio = m_Data.m_BossDmgRatio;
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The shock interval sets both this cached wait and the damage-over-time HitFrequency in
        // InitialiseData, which keeps shock passes and damage ticks on the same period.
        m_ShockDelay = new WaitForSeconds(m_Data.m_ShockInterval);
        // Must run after Cast, because it reads m_Data and m_DmgRatio.
        InitialiseData();
        // Started by name. ManagePowerDone ends it through StopAllCoroutines, since the loop never
        // exits on its own.
        StartCoroutine("AlternateCurrent");
    }

    private IEnumerator AlternateCurrent()
    {
        float      duration = GetDuration();
        PlayingFX  aura     = PlayAuraFX(m_Data.m_AuraFX, m_Data.m_FXColours);
        if (aura)
        {
            aura.SetParent(m_PowerCaster.transform);
        }
        
        GameAudioManager.Instance.Play3DSound(APP, m_PowerCaster.Position);
        // The icon and shock effects appear only after the aura has played for m_AuraFinishDelay.
        yield return new WaitForSeconds(m_Data.m_AuraFinishDelay);
        
        // The icon lives for the remaining power time plus the particle fade time, and it follows
        // the caster.
        m_ShockIcon = PlayPowerFX(m_Data.m_IconFX, m_PowerCaster.Position, Vector3.zero, RemainingTime + m_Data.m_WaitingTimeFadeParticules, RemainingTime);
        m_ShockIcon.SetFollowParent(m_PowerCaster.transform, Vector3.zero);
        // The head animator found under the icon plays the laugh trigger during the loop.
        m_Head = m_ShockIcon.GetComponentInChildren<ThunderingThrashHead>();
        
        PlayPowerFX(m_Data.m_ElectrocuteFX, m_ShockIcon.transform.position, Vector3.zero, SHOCK_DURATION).SetParent(m_ShockIcon.transform);
        PlayPowerFX(m_Data.m_ShockBurstFX, m_PowerCaster.Position, Vector3.zero, duration).SetParent(m_PowerCaster.transform);
        m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP, m_PowerCaster.transform, 1f);
        if (m_LoopSFX)
        {
            // Clearing the reference when the sound finishes keeps ManagePowerDone from stopping a
            // sound that has already ended.
            m_LoopSFX.SetPlayingCompleteCallback(aAudioObject => { m_LoopSFX = null; });
        }

        yield return new WaitForSeconds(m_Data.m_IconFinishDelay);

        // Counts shock passes for the laugh. Pass 1 does not laugh; pass 2 laughs and resets the
        // count to 0. So shocks 2, 4, 6 and so on each laugh.
        int pass = 0;
        while (true)
        {
            pass++;
            ApplyOrRemoveShockOnAll();
            PlayPowerFX(m_Data.m_ElectrocuteFX, m_ShockIcon.transform.position, Vector3.zero, SHOCK_DURATION).SetParent(m_ShockIcon.transform);
            if (pass >= 2)
            {
                m_Head.m_Animator.SetTrigger(LOL);
                GameAudioManager.Instance.Play3DSound(LOLING, m_Head.transform.position);
                pass = 0;
            }

            yield return m_ShockDelay;
            // The trigger is reset after every wait, so a laugh trigger the animator did not
            // consume does not fire on a later pass.
            m_Head.m_Animator.ResetTrigger(LOL);
        }
    }
    
    private void ApplyOrRemoveShockOnAll()
    {
// A knight caster searches within m_ThrashRange among the candidates given by
// GetStatusAffectedEnemies. An enemy caster searches by the knight layer mask instead.
if(m_PowerCaster.IsKnight()){
			m_EnemiesList   = CombatEnemyUtil.GetEnemiesInRange( m_PowerCaster.Position, m_Data.m_ThrashRange, CombatEnemyUtil.GetStatusAffectedEnemies<DamageOverTimeEffect>());
}else{
			m_EnemiesList   = CombatEnemyUtil.GetEnemiesInRange( m_PowerCaster.Position, m_Data.m_ThrashRange, null, (int)LayerMaskConstants.KNIGHT);
}
        // Ends the damage-over-time already on these targets before the loop below, which adds a
        // new effect only where GetComponent finds none.
        RemoveEffects( m_EnemiesList );
        if (m_EnemiesList != null)
        {
            for (int i = 0; i < m_EnemiesList.Count; i++)
            {
                CharacterController enemy = m_EnemiesList[i];
                DamageOverTimeEffect status = enemy.GetComponent<DamageOverTimeEffect>();
                if (!status)
                {
                    // Every added effect is initialised with the same m_DoTData, so all targets
                    // share one HitData and one hit callback.
                    status = enemy.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor);
                    if (status)
                    {
                        status.Init(m_DoTData);
                    }
                }
            }
            
            // Lightning plays on every target in range, including those that already carried the
            // effect.
            for (int i = 0; i < m_EnemiesList.Count; i++)
            {
                PlayPowerFX(m_Data.m_LightningFX, m_EnemiesList[i].Position, Vector3.zero, SHOCK_DURATION)
                    .SetParent(m_EnemiesList[i].transform);
            }
        }
    }
    
    /// <summary>
    /// Ends the DamageOverTimeEffect on each listed character that has one, whatever applied it.
    /// </summary>
    private void RemoveEffects( List<CharacterController> allEnemies )
    {
        for( int i=0; i<allEnemies.Count; i++)
        {
            DamageOverTimeEffect status = allEnemies[i].GetComponent<DamageOverTimeEffect>();
            if(status)
            {
                status.EndEffect();
            }
        }
    }

    private void  InitialiseData()
    {
        // Attack power percent is m_APPercent times m_DmgRatio. For example, 0.5 × 0.6 = 0.3 for
        // an enemy caster with a boss ratio of 0.6.
        m_HitData = new HitData(m_Data.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent * m_DmgRatio,
            HitSoundName       = SHOCK,
            PowerColor         = mPowerData.PowerColor,
            HitStrength        = m_Data.m_HitStrength
        };

        // Used only by the hit callback below. Its colour and element come from
        // m_Data.GenericData, while the other records read mPowerData.
        m_StunData = new StatusEffectData()
        {
            m_Caster        = m_PowerCaster,
            m_Duration      = m_Data.m_StunDuration,
            m_StatusClass   = typeof(StunnedEffect),
            m_PowerColor    = m_Data.GenericData.PowerColor,
            m_PowerElement  = m_Data.GenericData.m_PowerElement
        };

        m_DoTData = new DamageOverTimeData()
        {
            m_Caster         = m_PowerCaster,
            m_Duration       = m_Data.m_DotDuration,
            HitFrequency     = m_Data.m_ShockInterval,
            m_PowerColor     = mPowerData.PowerColor,
            m_HitData        = m_HitData,
            m_PowerElement   = mPowerData.m_PowerElement,
            m_StatusClass    = typeof(DamageOverTimeEffect),
            m_Stacks         = 0,
            m_OnHitCallback  = (character, hitdata) =>
            {
                PlayPowerFX(m_Data.m_ElectrocuteFX, character.Position, Vector3.zero, SHOCK_DURATION);
                DamageOverTimeEffect stat = character.GetComponent<DamageOverTimeEffect>();
                // The first branch covers non-knights and the second covers knights at m_MaxStacks
                // stacks. Both reset the stacks to 0 and stun the character only if it isn't
                // already stunned.
                if(!character.IsKnight() && stat.mStacks >= m_Data.m_MaxStacks)
                {
                    stat.mStacks = 0;
                    StunnedEffect  stun = character.GetComponent<StunnedEffect>();
                    if (!stun)
                    {
                        stun = character.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
                        if(stun)
                        {
                            stun.Init(m_StunData);
                            PlayPowerFX(m_Data.m_SmokeFX, character.Position, Vector3.zero, SHOCK_DURATION).SetParent(character.transform);
                        }
                    }
                }
                else if(stat.mStacks >= m_Data.m_MaxStacks)
                {
                    stat.mStacks = 0;
                    StunnedEffect  stun = character.GetComponent<StunnedEffect>();
                    if (!stun)
                    {
                        stun = character.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
                        if(stun)
                        {
                            stun.Init(m_StunData);
                            PlayPowerFX(m_Data.m_SmokeFX, character.Position, Vector3.zero, SHOCK_DURATION).SetParent(character.transform);
                        }
                    }
                }
            }
        };
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Coroutines stop first so the loop cannot reapply shocks after the cleanup below.
        base.StopAllCoroutines();
        if (m_LoopSFX)
        {
            // A cancel stops the loop sound with 0; a normal end passes 1.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        if (m_Head)
        {
            m_Head.m_Animator.ResetTrigger(LOL);
        }

// After a knight caster, damage-over-time ends on all targetable enemies. Otherwise, including
// when the caster is null, only the controlled knight's effect ends.
if(m_PowerCaster != null && m_PowerCaster.IsKnight())
{
        RemoveEffects( CombatEnemyUtil.GetTargetableEnemyList() );
}else{
        var effect = CombatManager.Instance.GetControlledKnight().GetComponent<DamageOverTimeEffect>();
        if(effect){
            effect.EndEffect();
        }
}
    }
}
