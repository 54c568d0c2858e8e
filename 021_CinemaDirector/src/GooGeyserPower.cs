/*
 * Raises a geyser in front of the caster that levitates enemies it touches, then damages and slows
 * each one as it lands. UnleashPower spawns a caster aura and a camera shake. InitGeyser then
 * places the geyser effect inside the arena and starts the Hitzone coroutine, which waits, enables
 * collision for a fixed window and then disables it. OnCollisionStart levitates each enemy once
 * and subscribes OnEnemyGrounded, which applies the damage and the slow. m_EnemyControllerList
 * records every caught enemy so ManagePowerDone can release levitation and end the slows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class GooGeyserPower : Power
{
    private GooGeyserData    mTypedPowerData;
    private PlayingFX     m_AuraFx;
    private PlayingFX     m_ActivateFx;
    private GooGeyserHitzone m_Hitzone;

    /// <summary>
    /// Each enemy caught by the geyser, added once; it blocks repeat levitation and drives the
    /// cleanup in ManagePowerDone.
    /// </summary>
    private List<CharacterController>                 m_EnemyControllerList;

    /// <summary>
    /// Crowd control key; GetCrowdControlled, IsCrowdControlled and ReleaseCrowdControl must all
    /// use this same string. HITZONE_ID names the coroutine method for the string forms of
    /// StartCoroutine and StopCoroutine.
    /// </summary>
    const string LEVITATE_ID = "Levivate";
    const string HITZONE_ID = "Hitzone";

    const float SLOW_FX_Y = 0.1f;
    const float ACTIVATE_FX_Y = 0.1f;
    const float SLOW_FX_ROTATION = 270;

    /// <summary>
    /// Built once, on the first slow, and then shared by every enemy this power slows.
    /// </summary>
    ChangeGlobalSpeedEffectData m_ChangeGlobalSpeedEffectData;
    /// <summary>
    /// Countdown of the levitation still on offer: it starts at the configured value and shrinks
    /// while the hitzone is live, so enemies caught late levitate for less time.
    /// </summary>
    float m_LevitateDuration;


    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as GooGeyserData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LevitateDuration = mTypedPowerData.m_LevitateDuration;

        m_EnemyControllerList = new List<CharacterController>();

        m_AuraFx = PlayPowerFX(mTypedPowerData.m_CasterAuraFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        m_AuraFx.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_CasterAuraColor);

        // The aura is deactivated while it is parented to the caster, keeping its world position,
        // and then reactivated.
        m_AuraFx.gameObject.SetActive(false);
        m_AuraFx.transform.SetParent(mCaster.transform, true);
        m_AuraFx.gameObject.SetActive(true);

        MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(mTypedPowerData.m_CameraShakeDuration, mTypedPowerData.m_CameraShakeIntensity, mTypedPowerData.m_CameraShakeDamping));

		//SPAWN GEYSER
		InitGeyser();
    }
	
	private void InitGeyser()
	{
		m_ActivateFx = PlayPowerFX(mTypedPowerData.m_ActivateFx, Vector3.zero, Vector3.zero, mTypedPowerData.m_ActivateFxDuration, -1, false);
        // The collider is switched on only for the arena query below, and switched off again
        // before the hitzone coroutine can enable it.
        Collider tCollider = m_ActivateFx.GetComponent<Collider>();
        tCollider.enabled = true;

        Vector3 lClosestTarget = CombatEnemyUtil.GetClosestTargetDirection(mCaster);

        // Aims at a point m_HitzoneSpawningDistance ahead of the caster and lets the arena move it
        // to the closest valid spot for this collider; the height is then fixed.
        Vector3 lClosestPointInArena = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(tCollider, mCaster.transform.position + (mCaster.transform.forward * mTypedPowerData.m_HitzoneSpawningDistance), 0);

        lClosestPointInArena.y = ACTIVATE_FX_Y;

        tCollider.enabled = false;
        m_ActivateFx.gameObject.SetActive(false);
        m_ActivateFx.transform.position = lClosestPointInArena;
        m_ActivateFx.gameObject.SetActive(true);

        m_Hitzone = m_ActivateFx.gameObject.GetComponent<GooGeyserHitzone>();
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_CrackSfxLinkage, m_ActivateFx.transform.position);

        StopCoroutine(HITZONE_ID);
        StartCoroutine(HITZONE_ID);
	}

    IEnumerator Hitzone()
    {
        float lDeltaTime;
        float lCurrentTimeCursor = 0.0f;

        // Delay between the crack sound and the geyser eruption, counted in frame time.
        while (lCurrentTimeCursor < mTypedPowerData.m_HitzoneSpawnDuration)
        {
            lCurrentTimeCursor += Time.deltaTime;
            yield return 0;
        }

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_GeyserSfxLinkage, m_ActivateFx.transform.position);

        m_Hitzone.IsCollisionEnabled(true);
        // Collision sampling is limited to the enemy layer before the handler is attached.
        m_Hitzone.m_CollisionSampler.GetCollisions((int)LayerMaskConstants.ENEMY);
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        lCurrentTimeCursor = 0.0f;
        while (lCurrentTimeCursor < mTypedPowerData.m_HitzoneDuration)
        {
            lDeltaTime = Time.deltaTime;
            
            lCurrentTimeCursor += lDeltaTime;

            // Each frame of the live window is taken off the levitation countdown: with 2.5
            // seconds configured, an enemy caught 1 second after the eruption levitates for 1.5
            // seconds.
            m_LevitateDuration -= lDeltaTime;

            yield return 0;
        }

        // After the window the handler is detached and collision is disabled, so no more enemies
        // can be caught.
        m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        m_Hitzone.IsCollisionEnabled(false);
    }

    private void OnCollisionStart(GameObject a_Enemy)
    {
        CharacterController lController = a_Enemy.GetComponent<CharacterController>();
        if (lController == null)
        {
            return;
        }

        if (lController.IsTargetable() == false)
        {
            return;
        }

        // Repeat contacts from the same enemy are ignored.
        if (m_EnemyControllerList.Contains(lController) == false)
        {
            // The trail effect is parented to the enemy so it follows the rise, and it lasts for
            // the power's remaining time.
            PlayingFX tTrailFX = PlayPowerFX(mTypedPowerData.m_TrailFx, lController.transform.position, Vector3.zero, RemainingTime + mTypedPowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
            tTrailFX.gameObject.SetActive(false);
            tTrailFX.transform.SetParent(lController.transform, true);
            tTrailFX.gameObject.SetActive(true);

            m_EnemyControllerList.Add(lController);
            // The levitation length is the countdown clamped between zero and the configured
            // maximum, so a negative countdown gives zero.
            lController.GetCrowdControlled(new CrowdControlledInfo(LEVITATE_ID, typeof(LevitateBahavior), ECrowdControlPriority.BLIND, mPowerData.PowerColor,
                                                                                                        mTypedPowerData.m_AscensionDuration,
                                                                                                        Mathf.Clamp(m_LevitateDuration, 0, mTypedPowerData.m_LevitateDuration),
																										mTypedPowerData.m_LevitationY));
            LevitateBahavior lLevitateBahavior = lController.GetComponent<LevitateBahavior>();
            if (lLevitateBahavior != null)
            {
                // Damage and slow wait until this event reports that the enemy has landed.
                lLevitateBahavior.OnEnemyGrounded += OnEnemyGrounded;
            }
        }
    }

    private void OnEnemyGrounded(CharacterController a_CharacterController, LevitateBahavior a_LevitateBahavior)
    {
        a_LevitateBahavior.OnEnemyGrounded -= OnEnemyGrounded;
        // Returns the first PlayingFX found under the enemy to the pool, which ends the trail
        // attached in OnCollisionStart when that trail is the one found.
        PlayingFX lPlayingFX = a_CharacterController.GetComponentInChildren<PlayingFX>();
        if (lPlayingFX != null)
        {
            lPlayingFX.AddToPool();
        }
        PlayPowerFX(mTypedPowerData.m_ImpactFx, a_CharacterController.transform.position, Vector3.zero, 1, -1, false);
        AddHitData(a_CharacterController);
        AddSlowEffect(a_CharacterController);
    }

    private void AddHitData(CharacterController a_CharacterController)
    {
        HitData lhitdata = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        lhitdata.PowerColor = mPowerData.PowerColor;
        // Damage combines the flat amount with m_RatioDamage used as the attack power percentage.
        lhitdata.AttackPowerPercent = mTypedPowerData.m_RatioDamage;
        a_CharacterController.ReceiveHit(lhitdata);
    }

    private void AddSlowEffect(CharacterController a_CharacterController)
    {
        ChangeGlobalSpeedEffect lChangeGlobalSpeedEffect = a_CharacterController.gameObject.GetComponent<ChangeGlobalSpeedEffect>();
        // A slow from this same caster is restarted rather than stacked; otherwise a new slow
        // component is added.
        if (lChangeGlobalSpeedEffect != null && lChangeGlobalSpeedEffect.Caster == this.mCaster)
        {
            lChangeGlobalSpeedEffect.Reset();
        }
        else
        {
            lChangeGlobalSpeedEffect = a_CharacterController.AddStatusEffect<ChangeGlobalSpeedEffect>(mPowerData.PowerColor);

            if (lChangeGlobalSpeedEffect != null)
            {
                if (m_ChangeGlobalSpeedEffectData == null)
                {
                    m_ChangeGlobalSpeedEffectData = new ChangeGlobalSpeedEffectData();
                    m_ChangeGlobalSpeedEffectData.m_SpeedMultiplier = PowerUtil.GetNegatifEffect(mTypedPowerData.m_SlowDown, mPowerData.PowerColor); 
                    m_ChangeGlobalSpeedEffectData.m_Duration = PowerUtil.GetDuration(mTypedPowerData.m_SlowDownDuration, mPowerData.PowerColor);
                    m_ChangeGlobalSpeedEffectData.m_Caster = mCaster;
                    m_ChangeGlobalSpeedEffectData.m_SlowFX = mTypedPowerData.m_SlowFx;
                    m_ChangeGlobalSpeedEffectData.m_SlowFXLocalPosition = new Vector3(0, SLOW_FX_Y, 0);
                    m_ChangeGlobalSpeedEffectData.m_SlowFXLocalEulerAngle = new Vector3(SLOW_FX_ROTATION, 0, 0);
                    m_ChangeGlobalSpeedEffectData.m_PoolName = "Power";
                    m_ChangeGlobalSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                    m_ChangeGlobalSpeedEffectData.m_PowerColor = mPowerData.PowerColor;
                    m_ChangeGlobalSpeedEffectData.m_PowerElement = mPowerData.m_PowerElement;
                }

                lChangeGlobalSpeedEffect.Init(m_ChangeGlobalSpeedEffectData);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops Hitzone first, so the levitation countdown and the collision window no longer run.
        this.StopAllCoroutines();

        if (m_EnemyControllerList != null)
        {
            CharacterController lCharacterController;
            for (int i = 0; i < m_EnemyControllerList.Count; ++i)
            {
                lCharacterController = m_EnemyControllerList[i];
                if (lCharacterController != null)
                {
                    // Only enemies still levitating are unsubscribed and released here; those that
                    // already landed unsubscribed themselves in OnEnemyGrounded.
                    if (lCharacterController.IsCrowdControlled(LEVITATE_ID))
                    {
                        lCharacterController.GetComponent<LevitateBahavior>().OnEnemyGrounded -= OnEnemyGrounded;
                        lCharacterController.ReleaseCrowdControl(LEVITATE_ID);
                    }

                    ChangeGlobalSpeedEffect tChangeGlobalSpeedEffect = lCharacterController.GetComponent<ChangeGlobalSpeedEffect>();
                    if (tChangeGlobalSpeedEffect != null)
                    {
                        tChangeGlobalSpeedEffect.EndEffect();
                    }
                }
            }
            m_EnemyControllerList.Clear();
        }
        // Only on a cancel is the collision handler detached here and the hitzone reference
        // dropped.
        if (a_IsPowerCanceled
            && m_Hitzone != null)
        {
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_Hitzone = null;
        }
    }
}
