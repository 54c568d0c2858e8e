/*
 * Runs a timed area power at the arena centre: it pulls every targetable enemy toward that point,
 * plays a wrench effect whose cracks glow brighter over time, then explodes, damaging and knocking
 * back enemies in range. Cast hands UnleashPower to the caster as a callback. UnleashPower finds
 * the centre, builds the pull and hit data from it, starts the sounds and launches WrenchSequence,
 * which drives every later step. The pulled enemy list and the spawned wrench stay in fields, so
 * ManagePowerDone can release the pull, pool the effect and reset the glow whether the power ends
 * normally or is cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SqueezeWrenchPower: Power
{
    #region Member 
    
    /// <summary>
    /// Upper bound of the shader emission ramp; ShowCracks stops raising the glow once the value
    /// reaches it.
    /// </summary>
    public const float MAX_INTENSITY_EMISSION = 1f;

    /// <summary>
    /// Written back to the wrench material when the power ends, so a reused wrench starts unlit.
    /// </summary>
    public const float MIN_INTENSITY_EMMISION = 0f;
    
    private const string APP          = "Appear_SFX";
    private const string BURST        = "Explode_SFX";
    private const string LOOP         = "Loop_SFX";
    /// <summary>
    /// Visible length of the burst, explosion and debris effects; each one gets this plus the
    /// data's particle fade time as its lifetime.
    /// </summary>
    private const float  EXPLOSION_ANIM_DURATION = 2f;
    private const float  CRACK_APPEAR_TIME = 0.5f;
    private const string ANIM_TRIGGER  ="Squeeze";
    private const string SHADER_EMISSION = "_EmissionIntensity";
    
    private PullEffectData       m_PullEffect;
    private Transform            m_ArenaCenter;
    private SqueezeWrenchData    m_Data;
    
    private HitData              m_ExplosionDamage;
    
    private PlayingFX            m_WrenchFX;
    private SqueezeWrench        m_Wrench;

    /// <summary>
    /// Filled on the first attraction toggle and reused for the release, so the same enemies that
    /// were pulled are freed, even if others appeared in between.
    /// </summary>
    private List<CharacterController> m_EnemyList;

    /// <summary>
    /// The completion callback clears this, so ManagePowerDone does not stop a loop that has
    /// already finished.
    /// </summary>
    private AudioObject         m_LoopSFX;
    #endregion
    #region Public.    
    public override void Cast()
    {        
        m_Data        = mPowerData.SpecificData as SqueezeWrenchData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Must come before SetupData, which copies this centre position into the pull origin.
        m_ArenaCenter = GetCenterBattlefield();
        
        SetupData();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, m_ArenaCenter.position);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP, m_ArenaCenter.position);
        if(m_LoopSFX)
        {
            // Drops the reference once the loop finishes, so ManagePowerDone only stops a sound
            // that is still playing.
            m_LoopSFX.SetPlayingCompleteCallback( (IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            }); 
        }

        StartCoroutine("WrenchSequence");
    }

    #endregion
    #region Privates.    
    private IEnumerator WrenchSequence()
    {      
        PlayImpactFX(mCaster.transform);   
            
        PlayWrenchFXs();

        // The pull lasts until the explosion switches it off; the pull data also carries
        // GetDuration as its own limit.
        ToggleAttractionToAllEnemies(true);

        m_Wrench.m_Animator.SetTrigger(ANIM_TRIGGER);
        
        // Cracks appear only after this delay; PlayWrenchFXs gives the glow particles the same
        // lifetime, so they die out as the cracks start.
        yield return new WaitForSeconds(m_Data.m_WrenchCrackAppearDelay);

        if(m_Wrench)
        {
            StartCoroutine("ShowCracks");
            PlayPowerFX(m_Data.m_BurstFX, m_ArenaCenter.position, Vector3.zero, EXPLOSION_ANIM_DURATION + m_Data.m_WaitingTimeFadeParticules, EXPLOSION_ANIM_DURATION);
        }
        
        // Timed from the crack start, so the explosion comes after the crack delay plus the
        // explosion delay.
        yield return new WaitForSeconds(m_Data.m_ExplosionDelay);

        PlayExplosionSquence();        

        // The pull is released before the hit pass, so enemies are already free of it when they
        // are knocked back.
        ToggleAttractionToAllEnemies(false);

        HitNearbyEnemies();
    }

    private void HitNearbyEnemies()
    {
        // The range query runs at explosion time, so this set can differ from the pulled list.
        List<CharacterController> enemiesHit  = CombatEnemyUtil.GetEnemiesInRange(m_ArenaCenter.position,  m_Data.m_AOERange);

        for(var i = 0; i < enemiesHit.Count; i++)
        {
            var enemy = enemiesHit[i];
            enemy.ReceiveHit(m_ExplosionDamage);
            
            // The direction points from the centre to the enemy and pushes it outward; an enemy at
            // (3,0,0) with the centre at the origin is pushed along +x.
            enemy.KnockBack(enemy.Position - m_ArenaCenter.position, m_Data.m_KnockBackStrength);
        }
    }
    
    private IEnumerator ShowCracks()
    {
        if(m_Wrench)
        {
            float currentIntesity = 0;
            
            while(currentIntesity < MAX_INTENSITY_EMISSION)
            {
                // The rise does not depend on frame rate: with a crack appear speed of 2 the glow
                // reaches 1 after about 0.5 seconds, and the last value written can be slightly
                // above 1.
                currentIntesity += Time.deltaTime * m_Data.m_WrenchCrackAppearSpeed;
                m_Wrench.m_WrenchMesh.material.SetFloat(SHADER_EMISSION, currentIntesity);
                yield return null;
            }
        }
    }

    private void PlayExplosionSquence()
    {                
        // Stop the charging anim
        if(m_WrenchFX != null)
        {
            m_Wrench.m_Animator.ResetTrigger(ANIM_TRIGGER);
            // Pooling the wrench here and nulling the field keeps ManagePowerDone from pooling it
            // a second time.
            m_WrenchFX.AddToPool();
            m_WrenchFX = null;
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(BURST, m_ArenaCenter.position);
        PlayPowerFX(m_Data.m_ExplosionFX, m_ArenaCenter.position, Vector3.zero, EXPLOSION_ANIM_DURATION + m_Data.m_WaitingTimeFadeParticules, EXPLOSION_ANIM_DURATION);

        // Every debris copy spawns at the same centre; a debris amount of zero or less spawns
        // none.
        for(int i = 0; i < m_Data.m_DebrisAmount; i++)
        {
            PlayPowerFX(m_Data.m_DebrisFX, m_ArenaCenter.position, Vector3.zero, EXPLOSION_ANIM_DURATION + m_Data.m_WaitingTimeFadeParticules, EXPLOSION_ANIM_DURATION);
        }

    }

    private void ToggleAttractionToAllEnemies(bool isToBeAttracted)
    {
        // Only the first call queries enemies; later calls, including the release, reuse this
        // list.
        if(m_EnemyList == null)
        {
            m_EnemyList  = CombatEnemyUtil.GetTargetableEnemyList();
        }

        for(var i = 0; i < m_EnemyList.Count; i++)
        {
            if(isToBeAttracted)
            {
                // AddStatusEffect can return nothing, and such an enemy is then skipped.
                var pullEffect  = m_EnemyList[i].AddStatusEffect<PullEffect>(mPowerData.PowerColor);
                if(pullEffect)
                {
                    pullEffect.Init(m_PullEffect);   
                }

            }
            else
            {
                // The release ends whatever PullEffect component the enemy carries, found by type
                // rather than by the instance added above.
                var pullEffect  = m_EnemyList[i].GetComponent<PullEffect>();
                if(pullEffect)
                {
                    pullEffect.EndEffect();
                }
            }
        }
    }

    private void PlayWrenchFXs()
    {
        float duration       = GetDuration();
        // Kept so the explosion can return it to the pool early; the aura below runs out on its
        // own lifetime.
        m_WrenchFX      = PlayPowerFX(m_Data.m_WrenchFX,  m_ArenaCenter.position,  Vector3.zero, (duration + m_Data.m_WaitingTimeFadeParticules), duration);

        PlayPowerFX(m_Data.m_AuraFX, m_ArenaCenter.position, Vector3.zero, (duration + m_Data.m_WaitingTimeFadeParticules), duration);

        // The wrench component sits on a child of the spawned effect; the setup below is skipped
        // if none is found.
        m_Wrench        = m_WrenchFX.GetComponentInChildren<SqueezeWrench>();
        if(m_Wrench)
        {

        m_Wrench.m_Animator.speed      = m_Data.m_WrenchAnimationSpeed;

        var mainModule          = m_Wrench.m_CircuitsGlow.main;
            // All three glow particle systems get the crack delay as their start lifetime.
            mainModule.startLifetime = m_Data.m_WrenchCrackAppearDelay;

            mainModule          = m_Wrench.m_FloorGlow.main;
            mainModule.startLifetime = m_Data.m_WrenchCrackAppearDelay;

            mainModule          = m_Wrench.m_PointGlow.main;
            mainModule.startLifetime = m_Data.m_WrenchCrackAppearDelay;
        }
    }
    
    private void PlayImpactFX(Transform aTransf)
    {
        // A two-second effect, parented to the caster so it follows their movement.
        var fxHolder         = PlayPowerFX(m_Data.m_ImpactFX, aTransf.position, Vector3.zero, 2f);
        fxHolder.SetFxColor(m_Data.m_FXColours);
        fxHolder.SetParent(aTransf);
    }

    private void SetupData()
    {
        // The pull lasts GetDuration, and its origin is a copy of the centre position at cast
        // time.
        m_PullEffect = new PullEffectData
        {
            m_StatusClass   = typeof(PullEffect),
            m_Duration      = GetDuration(),
            m_Caster        = this.mCaster,
            m_PowerColor    = mPowerData.PowerColor,
            m_PullAcc       = m_Data.m_AttractionStrength,
            m_PullOrigin    = m_ArenaCenter.position,
            m_PowerElement  = mPowerData.m_PowerElement
        };

        // Built once per cast and shared by every enemy hit in HitNearbyEnemies.
        m_ExplosionDamage  = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement )
        {
            AttackPowerPercent  = m_Data.m_APPercent,
            PowerColor          = mPowerData.PowerColor,
            HitFX               = m_Data.m_ImpactFX,
            FxPoolName          = "Power",
            HitFXColors         = m_Data.m_FXColours,
            HitStrength         = m_Data.m_HitStrength
        };
    }
    
    private Transform GetCenterBattlefield()
    {
        CombatZone combatZone    = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();        
        // Falls back to the caster when no combat zone is active, so the whole power is then
        // centred on the caster.
        return combatZone ? combatZone.m_Center : mCaster.transform;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops WrenchSequence and ShowCracks first, so neither touches the wrench after it is
        // pooled below.
        StopAllCoroutines();

        if(m_LoopSFX)
        {
            // Passes 0 when the power is cancelled and 1 when it ends normally.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }
     
        if(m_WrenchFX != null)
        {
            m_Wrench.m_Animator.ResetTrigger(ANIM_TRIGGER);
            m_WrenchFX.AddToPool();
            m_WrenchFX = null;
        }
        if(m_Wrench)
        {
            // Runs whenever a wrench was found, even after the explosion has pooled it, so a
            // reused wrench starts unlit.
            m_Wrench.m_WrenchMesh.material.SetFloat(SHADER_EMISSION, MIN_INTENSITY_EMMISION);
        }
        if(m_EnemyList != null)
        {
            // Frees the pulled enemies, then drops the list so the next cast fetches a fresh one.
            ToggleAttractionToAllEnemies(false);
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }  
    #endregion
}
