/*
 * Runs the petrifying gaze power. Cast plays an activation effect and hands UnleashPower to the
 * caster as a callback. UnleashPower starts the aura effects and sounds, then a coroutine that
 * locks the caster, fires animation triggers, spawns the shield effects and finally a hitzone
 * parented to the caster's visual. Each enemy the hitzone touches gets an impact effect and a
 * petrified status, and is recorded so it is hit only once per use. ManagePowerDone stops the
 * sequence, unhooks the hitzone, ends the recorded enemies' status effects, unlocks the caster and
 * stops the looping sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class GazeOfTheGorgonPower : Power
{
    private const String WAIT_AURA_FX = "WaitAuraFx";
    private const String MOVE_HITZONE = "MoveHitzone";
    private const String IDLE_BREAKER_TRIGGER = "IdleBreaker1";
    private const String START_POWER_TRIGGER = "StartPower";
    private const String POWER_SHIELD_SHOOT_TRIGGER = "PowerShieldShoot";
    private GazeOfTheGorgonData m_TypedPowerData;
    private PlayingFX m_AuraFx;
    private PlayingFX m_RiseUpCasting;
    private PlayingFX m_ShieldFx;
    private PlayingFX m_GenericCastingFx;
    private GazeOfTheGorgonHitzone m_Hitzone;
    private List<EnemyController> m_EnemyControllerList;
    private AudioObject m_LoopingSfx;
    private Boolean m_IsCasterLocked;

    public GazeOfTheGorgonPower()
    { }

    public override void Cast()
    {
        // UnleashPower, the coroutine and the collision handler all read this field, so they rely
        // on Cast having run first.
        m_TypedPowerData = mPowerData.SpecificData as GazeOfTheGorgonData;
        (this.PlayPowerFX(this.m_TypedPowerData.m_ShieldActivationFx, this.mCaster.transform.position, Vector3.forward, 1.5f)).GetComponent<FXStartColor>().SetColor(this.m_TypedPowerData.m_FxColor);
        this.mCaster.CastPower(this.mPowerData.PowerID, this.UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // A new list for each use means an enemy can be petrified again in a later cast, but only
        // once within this one.
        this.m_EnemyControllerList = new List<EnemyController>();
        this.m_IsCasterLocked = false;
        this.m_RiseUpCasting = this.PlayPowerFX(this.m_TypedPowerData.m_RiseUpCastingFx, this.mCaster.transform.position, Vector3.forward, 0f);
        this.m_RiseUpCasting.GetComponent<FXStartColor>().SetColor(this.m_TypedPowerData.m_FxColor);
        this.m_AuraFx = this.PlayPowerFX(this.m_TypedPowerData.m_AuraFx, this.mCaster.transform.position, Vector3.forward, 0f);
        this.m_AuraFx.SetParent(this.mCaster.transform);
        // Play2DSound can return null, hence the check. The completion callback clears the field
        // so that StopSfx does not stop a sound that has already finished.
        this.m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedPowerData.m_AuraSfxLinkage, 1.0f, 0f);
        if (this.m_LoopingSfx != null)
        {
            this.m_LoopingSfx.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject)
            {
                this.m_LoopingSfx = null;
            });
        }
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedPowerData.m_ShieldSfxLinkage, 1.0f, 0f);
        // Stopping by name first makes a repeated unleash restart the sequence rather than run a
        // second copy alongside it.
        base.StopCoroutine(WAIT_AURA_FX);
        base.StartCoroutine(WAIT_AURA_FX);
    }

    /// <summary>
    /// Each wait sums Time.deltaTime frame by frame until the configured delay is reached. The
    /// caster stays locked from the first wait until the hitzone exists.
    /// </summary>
    private IEnumerator WaitAuraFx()
    {
        float time = 0f;

        this.IsCasterLocked(true);

        while(time < m_TypedPowerData.m_AuraFxDelay)
        {            
            time += Time.deltaTime;
            yield return 0;
        }

        Animator casterAnimator = this.mCaster.GetAnimator();

        // All three triggers are set in the same frame, once the aura delay has passed.
        casterAnimator.SetTrigger(GazeOfTheGorgonPower.IDLE_BREAKER_TRIGGER);
        casterAnimator.SetTrigger(GazeOfTheGorgonPower.START_POWER_TRIGGER);
        casterAnimator.SetTrigger(GazeOfTheGorgonPower.POWER_SHIELD_SHOOT_TRIGGER);

        time = 0f;

        while(time < m_TypedPowerData.m_ShieldCreationDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        this.InitShieldFx();

        time = 0f;

        while(time < m_TypedPowerData.m_HitzoneCreationDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        this.InitHitzone();

        this.IsCasterLocked(false);
    }

    /// <summary>
    /// Locking disables the player input controller if the caster has one, makes the caster
    /// invincible and hides its selection effect; unlocking reverses each step. The stored flag
    /// tells ManagePowerDone whether an unlock is still owed when the power ends mid-sequence.
    /// </summary>
    private void IsCasterLocked(Boolean a_IsLocked)
    {
        this.m_IsCasterLocked = a_IsLocked;

        PlayerKnightController playerController = this.mCaster.gameObject.GetComponent<PlayerKnightController>();

        if(playerController != null)
        {
            playerController.enabled = !a_IsLocked;
        }

        this.mCaster.IsInvincible = a_IsLocked;

        this.mCaster.KnightVisualRef.m_SelectedFX.SetActive(!a_IsLocked);
    }

    private void InitShieldFx()
    {
        Vector3 dir = CombatEnemyUtil.GetClosestTargetDirection(this.mCaster);

        // Both effects last the power duration plus the particle fade wait. They are parented to
        // the caster's visual first, so the local position and rotation set afterwards are
        // relative to that visual.
        this.m_GenericCastingFx = this.PlayPowerFX(this.m_TypedPowerData.m_GenericCastingFx, Vector3.zero, Vector3.zero, (this.GetDuration() + this.m_TypedPowerData.m_WaitingTimeFadeParticules), this.GetDuration());
        this.m_GenericCastingFx.GetComponent<FXStartColor>().SetColor(this.m_TypedPowerData.m_FxColor);
        this.m_GenericCastingFx.SetParent(this.mCaster.KnightVisualRef.m_VisualParent);
        this.m_GenericCastingFx.transform.localPosition = Vector3.zero;
        this.m_GenericCastingFx.transform.localRotation = Quaternion.Euler(this.m_TypedPowerData.m_HitzoneLocalRotation);


        this.m_ShieldFx = this.PlayPowerFX(this.m_TypedPowerData.m_ShieldFx, Vector3.zero, Vector3.zero, (this.GetDuration() + this.m_TypedPowerData.m_WaitingTimeFadeParticules), this.GetDuration());
        this.m_ShieldFx.SetParent(this.mCaster.KnightVisualRef.m_VisualParent);
        // The shield sits 1.5 units above the visual's origin and uses the same rotation as the
        // hitzone.
        this.m_ShieldFx.transform.localPosition = new Vector3(0,1.5f,0);
        this.m_ShieldFx.transform.localRotation = Quaternion.Euler(this.m_TypedPowerData.m_HitzoneLocalRotation);
    }

    private void InitHitzone()
    {
        // The hitzone comes from the FX pool under the "Power" category. Its object has to carry
        // both PlayingFX and GazeOfTheGorgonHitzone for these lookups to succeed.
        PlayingFX tPlayingFX = MonoSingleton<FXManager>.Instance.GetFromPool(this.m_TypedPowerData.m_Hitzone, "Power").GetComponent<PlayingFX>();
        this.m_Hitzone = tPlayingFX.gameObject.GetComponent<GazeOfTheGorgonHitzone>();
        this.m_Hitzone.transform.SetParent(this.mCaster.KnightVisualRef.m_VisualParent, false);

        this.m_Hitzone.transform.localPosition = Vector3.zero;

        m_Hitzone.transform.localRotation = Quaternion.Euler(this.m_TypedPowerData.m_HitzoneLocalRotation);

        // The handler is subscribed before Init turns collisions on, so every event raised after
        // enabling reaches OnCollisionStart.
        this.m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        this.m_Hitzone.Init();

        // The one-bit mask limits sampling to the enemy layer.
        this.m_Hitzone.m_CollisionSampler.GetCollisions(1 << LayerConstants.ENEMY);
    }

    /// <summary>
    /// Objects without an EnemyController are ignored. The Contains check keeps repeated reports of
    /// the same enemy from adding a second impact or petrify.
    /// </summary>
    private void OnCollisionStart(GameObject a_Enemy)
    {
        EnemyController tEnemyController = a_Enemy.GetComponent<EnemyController>();
        if (tEnemyController != null && !this.m_EnemyControllerList.Contains(tEnemyController))
        {
            PlayingFX tFX = this.PlayPowerFX(this.m_TypedPowerData.m_ImpactFx, Vector3.zero, Vector3.zero, this.m_TypedPowerData.m_HitFxDuration);
            GameObject tTempFX = tFX.gameObject;
            // The impact effect is turned off while it is moved onto the enemy's visual and
            // zeroed, then turned back on in its new place.
            tTempFX.SetActive(false);
            tTempFX.transform.SetParent(tEnemyController.VisualTransform, false);
            tTempFX.transform.localPosition = Vector3.zero;
            tTempFX.SetActive(true);

            this.m_EnemyControllerList.Add(tEnemyController);
            this.AddPetrifiedEffect(tEnemyController);
        }
    }

    /// <summary>
    /// If this caster has already petrified the target, the existing effect is reset instead of a
    /// second one being stacked. Otherwise a new status is added and, if that succeeds, initialised
    /// with the activation manager's remaining power time as its duration, plus this power's
    /// material, effect, sounds, colour and elements.
    /// </summary>
    private void AddPetrifiedEffect(CharacterController a_CharacterController)
    {
        PetrifiedEffect tPetrifiedEffect = a_CharacterController.GetComponent<PetrifiedEffect>();

        if (tPetrifiedEffect != null && tPetrifiedEffect.Caster == this.mCaster)
        {
            tPetrifiedEffect.Reset();
            return;
        }

        tPetrifiedEffect = a_CharacterController.AddStatusEffect<PetrifiedEffect>(this.mPowerData.PowerColor);

        if (tPetrifiedEffect != null)
        {
            PetrifiedEffectData tData = new PetrifiedEffectData();
            tData.m_StatusClass = typeof(PetrifiedEffect);
            tData.m_Duration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
            tData.m_PowerMaterial = m_TypedPowerData.m_PetrifiedMaterial;
            tData.m_StoneStunSmallExplodeFX = m_TypedPowerData.m_SmallExplodeFx;
            tData.m_InSfxLinkage = m_TypedPowerData.m_PetrifiedInSfxLinkage;
            tData.m_OutSfxLinkage = m_TypedPowerData.m_PetrifiedOutSfxLinkage;
            tData.m_PowerColor = this.mPowerData.PowerColor;
            tData.m_PowerElement = this.mPowerData.m_PowerElement;

            tPetrifiedEffect.Init(tData);
        }
    }

    /// <summary>
    /// Runs when the power ends. Stopping coroutines first prevents an interrupted sequence from
    /// spawning a hitzone afterwards. The unlock only happens if the sequence was cut off while the
    /// caster was locked and the caster object still exists.
    /// </summary>
    protected override void ManagePowerDone(Boolean a_IsEndPower)
    {
        this.StopAllCoroutines();

        if (this.m_Hitzone != null)
        {
            this.m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        }

        if (this.m_EnemyControllerList != null)
        {
            for (int i = 0; i < this.m_EnemyControllerList.Count; i++)
            {
                if (this.m_EnemyControllerList[i] != null)
                {
                    this.m_EnemyControllerList[i].EndAllStatusEffect();
                }
            }
            this.m_EnemyControllerList.Clear();
            this.m_EnemyControllerList = null;
        }
        if (this.m_IsCasterLocked && this.mCaster)
        {
            this.IsCasterLocked(false);
        }

        this.StopSfx();
    }

    /// <summary>
    /// Only the aura loop is tracked and stopped here; the shield sound is left to finish on its
    /// own.
    /// </summary>
    private void StopSfx()
    {
        if (this.m_LoopingSfx != null)
        {
            this.m_LoopingSfx.Stop();
            this.m_LoopingSfx = null;
        }
    }
}
