/*
 * Sends a stampede wave out from the caster. UnleashPower plays an activation effect attached to
 * the caster and starts WaitActivate, which spawns the wave effect once the wave delay has passed.
 * The wave carries a StampedeHitzone whose collision sampler reports contacts to OnCollisionStart.
 * Each targetable enemy is hit once per cast, and those that survive are recorded and squished.
 * ManagePowerDone unhooks the handler and stops the sweep, so a pooled hitzone no longer reports
 * to this power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class StampedePower : Power
{
    #region member.    
    private const string WAIT_ACTIVATE_ID       = "WaitActivate";

    private StampedeData        mTypedPowerData;
    
    private PlayingFX           m_ActivateFx;
    private PlayingFX           m_WaveFx;
    private StampedeHitzone     m_Hitzone;
    
    /// <summary>
    /// Enemies already hit by this cast; a new list is made on every UnleashPower, so the next cast
    /// can hit them again.
    /// </summary>
    private List<CharacterController> m_CharacterControllerList;

    #endregion
    #region public.    
    public override void Cast()
    {                     
        mTypedPowerData = mPowerData.SpecificData as StampedeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_CharacterControllerList   = new List<CharacterController>();
        CreateActivate();
        // Restarting by name keeps a second unleash from running two timers.
        StopCoroutine(WAIT_ACTIVATE_ID);
        StartCoroutine(WAIT_ACTIVATE_ID);
    }
    #endregion 
    #region coroutine.
    private IEnumerator WaitActivate()
    {
        float time = 0;

        // Adds up frame time by hand; yield return 0 waits one frame, so the wave spawns on the
        // first frame after the delay is reached.
        while(time < mTypedPowerData.m_WaveFxSpawnDelay)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        CreateWave();

    }

    #endregion
    private void CreateActivate()
    {        
        m_ActivateFx    = PlayPowerFX(    mTypedPowerData.m_ActivateFx, 
                                            mCaster.transform.position, 
                                            Vector3.zero, 
                                            mTypedPowerData.m_ActivateFxDuration, 
                                            mTypedPowerData.m_ActivateFxSpawnOut);
        
        // Parented with its world position kept, so the effect stays where it spawned and from
        // then on follows the caster.
        m_ActivateFx.transform.SetParent(mCaster.transform, true);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_AppearSfxLinkage);
    }

    private void CreateWave()
    {
        m_WaveFx    = PlayPowerFX(    mTypedPowerData.m_WaveFx, 
                                        mCaster.transform.position, 
                                        Vector3.zero, 
                                        GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, 
                                        GetDuration());
        
        // The wave effect must carry a StampedeHitzone, because the subscription and the sweep
        // below depend on it.
        m_Hitzone   = m_WaveFx.gameObject.GetComponent<StampedeHitzone>();
        // Added for every wave and removed in ManagePowerDone.
        m_Hitzone.m_CollisionSampler.OnCollisionStart   += OnCollisionStart;
        m_Hitzone.StartCollider(mTypedPowerData);
        
        // The sound is parented to the sampler's transform, so it travels with the sweeping
        // hitbox.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_WaveSfxLinkage, m_Hitzone.m_CollisionSampler.transform);
    }

    private void OnCollisionStart(GameObject a_Collision)
    {
        CharacterController enemyCharacterController   = a_Collision.GetComponent<CharacterController>();

        // Contacts with objects that have no CharacterController are ignored.
        if(enemyCharacterController == null)
        {
            return;
        }
        
        // An enemy already in the list was hit and squished this cast, so later contacts do
        // nothing.
        if(!m_CharacterControllerList.Contains(enemyCharacterController))
        {
            if(!enemyCharacterController.IsTargetable())
            {
                return;
            }

            AddHit(enemyCharacterController);

            // An enemy killed by this hit gets no squash and is not recorded.
            if(enemyCharacterController.IsDead())
            {
                return;
            }

            m_CharacterControllerList.Add(enemyCharacterController);
            AddSquashEffect(enemyCharacterController);
        }
    }

    private void AddHit(CharacterController a_EnemyController)
    {
        HitData hitData             = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        hitData.PowerColor          = mPowerData.PowerColor;
        // Each contact builds a new HitData from the flat damage, with the damage ratio as the
        // attack power percent.
        hitData.AttackPowerPercent  = mTypedPowerData.m_RatioDamage;
        a_EnemyController.ReceiveHit(hitData);
    }

    /// <summary>
    /// Adds a stun lasting the stun duration scaled by PowerUtil.GetEffect for the power color, but
    /// only if the enemy returns a status to initialise.
    /// </summary>
    private void AddStunEffect(CharacterController a_EnemyController)
    {               
        StunnedEffect statusEffect = a_EnemyController.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);        
        if (statusEffect != null)
        {
            StatusEffectData data   = new StatusEffectData();
            data.m_Duration         = PowerUtil.GetEffect(mTypedPowerData.m_StunDuration, mPowerData.PowerColor);
            data.m_StatusClass      = typeof(StunnedEffect);
            data.m_PowerColor       = mPowerData.PowerColor;
            data.m_PowerElement     = mPowerData.m_PowerElement;

            statusEffect.Init(data);
        }
    }

    private void AddSquashEffect(CharacterController a_EnemyController)
    {
        SquishedEffect previousStatusEffect = a_EnemyController.gameObject.GetComponent<SquishedEffect>();   

        // A squish from the same caster is refreshed with Reset instead of stacked; a squish from
        // another caster does not stop a new one being added.
        if(previousStatusEffect != null && previousStatusEffect.Caster == mCaster)
        {
            previousStatusEffect.Reset();
            return;
        }

        SquishedEffect statusEffect = a_EnemyController.AddStatusEffect<SquishedEffect>(mPowerData.PowerColor);        
        if (statusEffect != null)
        {
            StatusEffectData data   = new StatusEffectData();
            data.m_StatusClass      = typeof(SquishedEffect);
            data.m_Duration         = PowerUtil.GetEffect(mTypedPowerData.m_StunDuration, mPowerData.PowerColor);
            data.m_PowerColor       = mPowerData.PowerColor;
            data.m_PowerElement     = mPowerData.m_PowerElement;
            statusEffect.Init(data);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if(m_Hitzone != null)
        {            
            // Unhooking before the reference is dropped stops a pooled hitzone from calling back
            // into this power.
            m_Hitzone.m_CollisionSampler.OnCollisionStart   -= OnCollisionStart;    
            m_Hitzone.StopCoroutines();
            m_Hitzone                                       = null;    
        }
    }  
}
