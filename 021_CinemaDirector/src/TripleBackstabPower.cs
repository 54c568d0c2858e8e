/*
 * Throws a grenade with a physics impulse; on its first collision it flashes the camera, buffs the
 * caster's damage, blinds the targetable enemies and hides the caster. A coroutine then repeatedly
 * teleports the caster behind the highest-HP enemy and attacks it before forcing the power done.
 * The effect data, grenade body, collision subscription and enemy list created on unleash are what
 * ManagePowerDone undoes, so cleanup works after a cancel at any stage. Cast must run first to set
 * the typed data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelmeZa;

public class TripleBackstabPower : Power
{
    // Private declaration
    private const string APPEAR_SFX = "TripleBackstab_Appear";
    private const string DISSAPEAR_SFX = "TripleBackstab_Dissapear";
    private const string EXPLOSION_SFX = "TripleBackstab_Explosion";
    private const string THROW_SFX = "TripleBackstab_Throw";
    /// <summary>
    /// Lifetimes passed to PlayPowerFX: smoke for each puff, flashbang for both the thrown grenade
    /// and the flashbang burst.
    /// </summary>
    private const float SMOKE_LIFETIME = 3.0F;
    private const float FLASHBANG_LIFETIME = 2.0F;
    /// <summary>
    /// Multiplier on the target's collider radius giving how far behind it the caster lands; a
    /// radius of 0.5 gives 0.55.
    /// </summary>
    private const float BACK_DIST_FROM_TARGET = 1.1F;
    private TripleBackstabData m_PowerData = null;

    /// <summary>
    /// Taken from the grenade FX and kept so ManagePowerDone can stop the body and unsubscribe even
    /// if no collision happened.
    /// </summary>
    private Rigidbody m_Body = null;
    private CollisionSampler m_Sampler = null;
    private PlayingFX m_GrenadeFX = null;
    /// <summary>
    /// Built once per activation and shared by every blind effect and by the caster buff.
    /// </summary>
    private BlindEffectData m_BlindData = null;
    private DamageDealtModifierEffectData m_BuffData = null;
    private DamageDealtModifier m_BuffEffect = null;
    /// <summary>
    /// Enemies blinded at the flash; ManagePowerDone walks this list to end their blind effects.
    /// </summary>
    private List<CharacterController> m_Enemies = null;

    #region Functions
    /// <summary>
    /// Use this function to detect the first used input that will activate the cast.
    /// </summary>
    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as TripleBackstabData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Enemies = new List<CharacterController>();
        // Held for the whole power and reset to false in ManagePowerDone.
        mCaster.HitSingleEnemy = true;

        // Both effects are created with m_Duration -1 and are ended explicitly in ManagePowerDone.
        m_BlindData = new BlindEffectData()
        {
            m_Duration = -1,
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(BlindEffect),
        };

        m_BuffData = new DamageDealtModifierEffectData()
        {
            m_Duration = -1,
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            DamageMultiplier = m_PowerData.m_BonusAP,
            m_FlatDamage = m_PowerData.m_FlatBonusDmg,
            m_StatusClass = typeof(DamageDealtModifier),
        };

        var tPlayingFX = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        // The casting aura follows the caster and is tinted with m_AuraColors.
        tPlayingFX.transform.SetParent(mCaster.transform);
        tPlayingFX.SetFxColor(m_PowerData.m_AuraColors);

        // Play SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(THROW_SFX, mCaster.Position);

        // Make the Caster throw a Grenade
        m_GrenadeFX = PlayPowerFX(
            m_PowerData.m_GrenadeFX,
            mCaster.VisualReference.OverheadTransform.position,
            Vector3.zero,
            FLASHBANG_LIFETIME
        );
        // The grenade FX must carry a Rigidbody and a CollisionSampler, since the sampler is used
        // straight away.
        m_Body = m_GrenadeFX.GetComponent<Rigidbody>();
        m_Sampler = m_GrenadeFX.GetComponent<CollisionSampler>();
        // Only the first collision counts, because OnCollisionStart unsubscribes itself as its
        // first step.
        m_Sampler.OnCollisionStart += OnCollisionStart;

        // The random point minus the caster position gives a throw direction whose height is then
        // replaced; an offset of (3, 0, 4) with defaults becomes an impulse of (30, 50, 40).
        Vector3 target = GetRandomPositionAroundCenter(0f, 0f, null, 0.2f) - mCaster.Position;
        target.y = m_PowerData.m_ImpulseHeight;
        m_Body.AddForce(target * m_PowerData.m_ImpulseStrenght, ForceMode.Impulse);
    }

    private void OnCollisionStart(GameObject aOther)
    {
        // Unregister from collision event
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        // Play SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLOSION_SFX, m_GrenadeFX.transform.position);

        // Spawn GrenadeFX (FlashBang)
        PlayPowerFX(
            m_PowerData.m_FlashBangFX,
            m_GrenadeFX.transform.position,
            Vector3.zero,
            FLASHBANG_LIFETIME
        );
        // Kill GrenadeFX
        ResetRigidBody();

        // Camera covered by the white light
        CameraFlashController tFlashLight = CombatManager.Instance.GetCamera.GetComponent<CameraFlashController>();
        // The flash only plays if the combat camera has a CameraFlashController.
        if (tFlashLight)
        {
            tFlashLight.WhiteFlash();
        }

        // Get all enemies in battlefield
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();

        // With no targetable enemy the power ends here, before any buff, blind or hiding.
        if (m_Enemies.Count <= 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
        else
        {
            // Buff him
            m_BuffEffect = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);
            // AddStatusEffect can return null; only a created buff is initialised and later ended.
            if (m_BuffEffect != null)
            {
                m_BuffEffect.Init(m_BuffData);
            }
            // Blind enemies
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                CharacterController tEnemy = m_Enemies[i];
                // Null entries are skipped, and every blind uses the shared m_BlindData.
                if (tEnemy != null)
                {
                    BlindEffect tBlindEffect = tEnemy.AddStatusEffect<BlindEffect>(mPowerData.PowerColor, false);
                    if (tBlindEffect != null)
                    {
                        tBlindEffect.Init(m_BlindData);
                    }
                }
            }

            // The caster stays hidden, invincible and without input or physics through
            // m_TimeBeforeBackstab.
            ToggleCasterVisibility(false);
            // Started by name, so renaming DoBackStabs breaks this call at run time;
            // StopAllCoroutines in ManagePowerDone also stops it.
            StartCoroutine("DoBackStabs");
        }
    }

    /// <summary>
    /// With defaults the sequence takes 1 + 3 × (0.25 + 1) = 4.75 seconds before the power is
    /// forced done.
    /// </summary>
    private IEnumerator DoBackStabs()
    {
        yield return new WaitForSeconds(m_PowerData.m_TimeBeforeBackstab);

        for (int i = 0; i < m_PowerData.m_NbOfStab; ++i)
        {
            // Play SFX
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(DISSAPEAR_SFX, mCaster.transform.position);

            // Make Him vanish
            PlayPowerFX(
                m_PowerData.m_SmokeFX,
                mCaster.Position,
                Vector3.zero,
                SMOKE_LIFETIME
            );
            // Each stab starts hidden, even though the previous round ended visible.
            ToggleCasterVisibility(false);

            yield return new WaitForSeconds(m_PowerData.m_DelayBeforeTP);

            // Play SFX
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, mCaster.transform.position);

            // Teleport It
            TeleportKnight();

            // A second smoke puff marks the arrival point, then the caster is shown again with
            // input, physics and vulnerability restored.
            PlayPowerFX(
                m_PowerData.m_SmokeFX,
                mCaster.Position,
                Vector3.zero,
                SMOKE_LIFETIME
            );
            ToggleCasterVisibility(true);

            // The caster stays visible for m_DelayBetweenStab before the next vanish.
            yield return new WaitForSeconds(m_PowerData.m_DelayBetweenStab);
        }

        // With m_NbOfStab at 0 the power ends right after the initial wait.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void TeleportKnight()
    {
        // The target is re-chosen every stab as the enemy with the most HP; with none, the caster
        // is not moved and no attack is made, while the coroutine still toggles visibility.
        CharacterController tStrongestEnemy = CombatEnemyUtil.GetEnemyWithHighestHP();
        if (!tStrongestEnemy)
            return;

        Vector3 tTargetPos = tStrongestEnemy.Position;
        float tRadius = 0.0F;
        // The landing point is flattened to y = 0.
        tTargetPos.y = 0;

        // Radius comes from a sphere collider, else a capsule collider, else a fixed value for
        // JESTRO_VEHICLE; any other collider leaves it at 0, so the caster lands on the enemy's
        // position.
        SphereCollider tSphereCollider = tStrongestEnemy.Collider as SphereCollider;
        if (tSphereCollider == null)
        {
            CapsuleCollider tCapsuleCollider = tStrongestEnemy.Collider as CapsuleCollider;
            if (tCapsuleCollider != null)
            {
                tRadius = tCapsuleCollider.radius;
            }
            // for Jestro.
            else if(tStrongestEnemy.GetEnemyController().EnemyType == EEnemy.JESTRO_VEHICLE)
            {
                tRadius = 10.0F;
            }
        }
        else
        {
            tRadius = tSphereCollider.radius;
        }

        // Lands opposite the enemy's facing: an enemy at (2, 3, 6) facing +Z with capsule radius
        // 0.5 puts the caster at (2, 0, 5.45).
        mCaster.transform.position = tTargetPos
            + (-tStrongestEnemy.transform.forward * tRadius * BACK_DIST_FROM_TARGET);
        mCaster.AttackTarget(tStrongestEnemy, true, true);
    }

    /// <summary>
    /// Hiding turns off input and physics and makes the caster invincible; showing reverses all of
    /// these.
    /// </summary>
    private void ToggleCasterVisibility(bool a_IsEnabled)
    {
        // Set the caster visible or invisible
        if (mCaster != null)
        {
            mCaster.VisualTransform.gameObject.SetActive(a_IsEnabled);
            mCaster.IsListeningInput = a_IsEnabled;
            if (a_IsEnabled)
            {
                mCaster.EnablePhysics();
                mCaster.IsInvincible = false;
            }
            else
            {
                mCaster.DisablePhysics();
                mCaster.IsInvincible = true;
            }
        }
    }

    /// <summary>
    /// Null-checked because ManagePowerDone calls it even if no grenade was thrown.
    /// </summary>
    private void ResetRigidBody()
    {
        // Force Body Velocity & Body Rotation to ZERO
        if (m_Body != null)
        {
            m_Body.velocity = Vector3.zero;
            m_Body.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Undoes what the power set at any stage: coroutines, blinds, buff, single-hit flag, grenade
    /// body, collision subscription and visibility.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops DoBackStabs first so it cannot teleport or toggle visibility after cleanup.
        base.StopAllCoroutines();

        // De-Blind enemies
        if(m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                CharacterController tEnemy = m_Enemies[i];
                // Dead enemies are skipped; only living ones have their BlindEffect component
                // ended.
                if (tEnemy != null && !tEnemy.IsDead())
                {
                    BlindEffect tBlindEffect = tEnemy.GetComponent<BlindEffect>();
                    if (tBlindEffect != null)
                    {
                        tBlindEffect.EndEffect();
                    }
                }
            }
        }

        // End Buff Effect
        if (m_BuffEffect != null)
        {
            m_BuffEffect.EndEffect();
        }

        // Reset Caster
        if (mCaster != null)
        {
            mCaster.HitSingleEnemy = false;
        }

        // Reset Rigid Body
        ResetRigidBody();

        // Unregister from SampleCollision property
        if (m_Sampler)
            m_Sampler.OnCollisionStart -= OnCollisionStart;

        // Reset Caster Visibility
        ToggleCasterVisibility(true);
    }

    #endregion
}
