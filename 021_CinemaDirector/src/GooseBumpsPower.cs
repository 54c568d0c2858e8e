/*
 * Sends a wave out from the caster that damages each enemy it touches once and stuns those that
 * survive. UnleashPower plays the casting effect and starts WaitActivate. After a delay,
 * WaitActivate creates the wave and its stampede hitzone, then, after the collider mover duration,
 * forces the power to finish through PowerActivationManager. OnCollisionStart is subscribed to the
 * hitzone's collision sampler while the wave lives, and ManagePowerDone detaches it and stops the
 * hitzone's coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class GooseBumpsPower : Power
{
    private GooseBumpsData m_TypedPowerData;

    private PlayingFX m_CastingFX;
    private PlayingFX m_GooseFX;

    private StampedeHitzone    m_Hitzone;

    /// <summary>
    /// Enemies already hit and stunned by this wave; a fresh list is made on each UnleashPower.
    /// </summary>
    private List<CharacterController> m_CharacterControllerList;

    /// <summary>
    /// Names the WaitActivate method for the string forms of StopCoroutine and StartCoroutine;
    /// stopping first keeps a single instance running.
    /// </summary>
    const string WAIT_ACTIVATE_ID = "WaitActivate";

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as GooseBumpsData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_CharacterControllerList = new List<CharacterController>();

        CreateActivate();
        
        StopCoroutine(WAIT_ACTIVATE_ID);
        StartCoroutine(WAIT_ACTIVATE_ID);
    }

    IEnumerator WaitActivate()
    {
        float lCurrentTimeCursor = 0;
        while (lCurrentTimeCursor < m_TypedPowerData.m_WaveFxSpawnDelay)
        {
            lCurrentTimeCursor += Time.deltaTime;

            yield return 0;
        }
        CreateWave();

        yield return new WaitForSeconds(m_TypedPowerData.m_ColliderMoverDuration);

        // Ends the power once the collider mover time has passed after the wave spawns: a 0.5
        // second spawn delay and a 2 second mover give about 2.5 seconds.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    void CreateActivate()
    {
        m_CastingFX = PlayPowerFX(m_TypedPowerData.m_ActivateFx, mCaster.transform.position, Vector3.zero, m_TypedPowerData.m_ActivateFxDuration, -1, false);
        m_CastingFX.transform.SetParent(mCaster.transform);
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfxLinkage);
    }

    void CreateWave()
    {
        m_GooseFX = PlayPowerFX(m_TypedPowerData.m_WaveFx, mCaster.transform.position, Vector3.zero, (GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules), GetDuration(), false);

        // The hitzone sits on the wave's child effect, reached through FXReference; the handler is
        // attached before StartCollider so the first contacts are seen.
        m_Hitzone = m_GooseFX.gameObject.GetComponent<FXReference>().ChildFx.GetComponent<StampedeHitzone>();

        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Hitzone.StartCollider(m_TypedPowerData);
		
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_WaveSfxLinkage, m_Hitzone.m_CollisionSampler.transform);
    }

    private void OnCollisionStart(GameObject a_Collision)
    {
        CharacterController lController = a_Collision.GetComponent<CharacterController>();
        if (lController == null)
        {
            return;
        }

        if (m_CharacterControllerList.Contains(lController) == false)
        {
            if (lController.IsTargetable() == false)
            {
                return;
            }

            // The hit lands before the death check, so an enemy killed by it is neither stunned
            // nor recorded.
            AddHit(lController);
            if (lController.IsDead())
            {
                return;
            }

            m_CharacterControllerList.Add(lController);

            AddStunEffect(lController);
        }
    }

    private void AddHit(CharacterController a_EnemyController)
    {
        HitData lhitdata = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        lhitdata.PowerColor = mPowerData.PowerColor;
        lhitdata.AttackPowerPercent = m_TypedPowerData.m_RatioDamage;
        a_EnemyController.ReceiveHit(lhitdata);
    }

    private void AddStunEffect(CharacterController a_EnemyController)
    {
        StunnedEffect lStunEffect = a_EnemyController.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);

        if (lStunEffect != null)
        {
            StunnedEffectData lStunEffectData = new StunnedEffectData();
            lStunEffectData.m_Icon = EFX.STUNNED_FX;
            lStunEffectData.m_PoolName = "CombatGeneric";
	        // Stun length is the configured duration scaled by the power colour through
	        // PowerUtil.GetEffect.
	        lStunEffectData.m_Duration = PowerUtil.GetEffect(m_TypedPowerData.m_StunDuration, mPowerData.PowerColor);
            lStunEffectData.m_StatusClass = typeof(StunnedEffect);
            lStunEffectData.m_PowerColor = mPowerData.PowerColor;
            lStunEffectData.m_PowerElement = mPowerData.m_PowerElement;
            lStunEffect.Init(lStunEffectData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        this.StopAllCoroutines();

        // Null when the wave never spawned, for example after a cancel during the activation
        // delay.
        if (m_Hitzone != null)
        {
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_Hitzone.StopCoroutines();
            m_Hitzone = null;
        }
    }
}
