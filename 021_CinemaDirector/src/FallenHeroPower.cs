/*
 * Runs a timed self-sacrifice power. Cast passes UnleashPower to the caster, which builds the
 * heal, hit and invincibility data, then starts two parallel timers: the aura after 0.6 seconds
 * and the explosion after m_DelayBeforeExplosion. The explosion makes the caster invincible,
 * shrinks it to nothing, waits m_ReviveDelay, damages nearby enemies, releases healing particles
 * toward the caster, then regrows it and ends the power. ManagePowerDone can interrupt any stage
 * and restores scale, input, invincibility and the loop sound.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallenHeroPower : Power
{
    private const float PARTICLE_LIFETIME = 4f;
    private const float FX_LIFETIME = 2f;
    private const float ACTIVATE_FX_LIFETIME = 1f;
    private const float FADE_TIME = 1.5f;

    private const float AURA_DELAY = 0.6f;

    private const string APPEAR_SFX = "Appear_SFX";
    private const string LOOP_SFX = "Loop_SFX";
    private const string DEATH_SFX = "KnightDeath_SFX";
    private const string LOCK_NAME = "FallenHero";
    private const string HOLY_CHANT_SFX = "FallenHero_HolyChant_SFX";

    /// <summary>
    /// Created with a duration of -1 and ended explicitly in ManagePowerDone.
    /// </summary>
    private InvincibilityEffect m_Effect;

    private FallenHeroData m_PowerData;
    private HitData m_HitData;

    private PlayingFX m_AuraFX;
    /// <summary>
    /// Nulled by its completion callback, so ManagePowerDone only stops a sound that is still
    /// playing.
    /// </summary>
    private AudioObject m_LoopSFX;

    private StatusEffectData m_EffectData;
    private FollowParticle.Param m_ParticleParam;
    private CombatCamera m_Cam;

    public override void Cast()
    {
        // Every later method reads m_PowerData, so this cast must run before UnleashPower.
        m_PowerData = mPowerData.SpecificData as FallenHeroData;
        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        // Healing per particle: 0.25 / 5 = 0.05.
        HealEffectData healData = new HealEffectData((m_PowerData.m_HPPercent / m_PowerData.m_NbOfParticles));
        // A single parameter object that DespawnKnight updates before each particle.
        m_ParticleParam = new FollowParticle.Param()
        {
            m_HealData = healData,
            m_Target = mCaster.VisualReference.HitFXParent,
            m_TargetToHeal = mCaster,
            m_MaxDistanceToFade = 1f,
            m_PoolDelay = 0f,
            m_MinYRotation = 0f,
            m_MaxYRotation = 360f
        };

        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = m_PowerData.GenericData.PowerColor;
        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPowerPercent;

        m_EffectData = new StatusEffectData();
        m_EffectData.m_Duration = -1f;
        m_EffectData.m_PowerColor = mPowerData.PowerColor;
        m_EffectData.m_StatusClass = typeof(InvincibilityEffect);
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, mCaster.transform);

        PlayPowerFX(m_PowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, ACTIVATE_FX_LIFETIME);

        // Both coroutines run in parallel, and their string names must match the method names.
        StartCoroutine("WaitAndSpawnAura");
        StartCoroutine("WaitAndExplode");
    }

    private IEnumerator WaitAndSpawnAura()
    {
        yield return new WaitForSeconds(AURA_DELAY);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform);
        m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) { m_LoopSFX = null; });

        // The aura lives for the power's remaining time plus the fade wait; for example, 8 + 1
        // gives 9 seconds. It is parented to the caster so it follows the caster.
        m_AuraFX = PlayPowerFX(m_PowerData.m_AuraFX, mCaster.transform.position, Vector3.zero,
            MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_PowerData.m_WaitingTimeFadeParticules,
            MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        m_AuraFX.transform.parent = mCaster.transform;
    }

    private IEnumerator DespawnKnight()
    {
        // Input stays off until RespawnKnight or ManagePowerDone turns it back on.
        mCaster.IsListeningInput = false;

        Transform _KnightTransform = mCaster.gameObject.transform;

        PlayingFX _DespawnFX = MonoSingleton<FXManager>.Instance
            .PlayFX(EFX.KNIGHT_SWITCH_OUT, mCaster.transform.position, Vector3.zero, FX_LIFETIME, "CombatGeneric", FADE_TIME);
        _DespawnFX.SetParent(mCaster.transform);

        FXStartColor _FXStartColor = _DespawnFX.GetComponent<FXStartColor>();
        if (_FXStartColor != null)
        {
            _FXStartColor.SetColor(mCaster.GetKnightData().m_FXColor);
        }

        PlayingFX _DespawnHitFX = MonoSingleton<FXManager>.Instance
            .PlayFX(mCaster.GetKnightData().m_SwitchKnightImpactFX, mCaster.transform.position, Vector3.zero, FX_LIFETIME, "CombatSpecific", FADE_TIME);
        _DespawnHitFX.SetParent(mCaster.transform);

        _FXStartColor = _DespawnFX.GetComponent<FXStartColor>();
        if (_FXStartColor != null)
        {
            _FXStartColor.SetColor(mCaster.GetKnightData().m_FXColor);
        }

        // Shrink knight
        float _NewScale = 1f;
        // Only X and Z shrink; with m_ShrinkSpeed 2 the scale goes from 1 to 0 in about 0.5
        // seconds.
        while (_NewScale > 0f)
        {
            _KnightTransform.localScale = new Vector3(_NewScale, 1, _NewScale);
            _NewScale -= Time.deltaTime * m_PowerData.m_ShrinkSpeed;
            yield return null;
        }

        // The last step can go below zero, so the scale is set exactly.
        _KnightTransform.localScale = new Vector3(0, 1, 0);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HOLY_CHANT_SFX, mCaster.transform);

        PlayPowerFX(m_PowerData.m_SkyGlowFX, mCaster.transform.position, Vector3.zero,
            m_PowerData.m_ReviveDelay + m_PowerData.m_WaitingTimeFadeParticules, m_PowerData.m_ReviveDelay);

        yield return new WaitForSeconds(m_PowerData.m_ReviveDelay);

        // cam
        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_PowerData.m_CamShake);
        }

        // damage
        List<CharacterController> _Enemies = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_PowerData.m_ExplosionRange, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < _Enemies.Count; i++)
        {
            if (_Enemies[i] != null && _Enemies[i].IsTargetable())
            {
                _Enemies[i].ReceiveHit(m_HitData);
            }
        }

        // Each particle gets random rotation and position durations between 1 and 2 and starts
        // overhead of the caster.
        for (int i = 0; i < m_PowerData.m_NbOfParticles; i++)
        {
            m_ParticleParam.m_RotationDuration = UnityEngine.Random.Range(1f, 2f);
            m_ParticleParam.m_PositionDuration = UnityEngine.Random.Range(1f, 2f);
            m_ParticleParam.m_StartingPoint = mCaster.VisualReference.OverheadTransform.position;
            PlayingFX _FX = PlayPowerFX(m_PowerData.m_HealParticle, mCaster.Position, Vector3.zero, PARTICLE_LIFETIME);
            _FX.GetComponentInChildren<FollowParticle>().Init(m_ParticleParam, _FX);

        }

        PlayPowerFX(m_PowerData.m_ExplosionFX, mCaster.transform.position, Vector3.zero, 1f);

        StartCoroutine("RespawnKnight");
    }

    /// <summary>
    /// Mirrors DespawnKnight: it regrows X and Z at the same speed, then re-enables input.
    /// </summary>
    private IEnumerator RespawnKnight()
    {
        Transform _KnightTransform = mCaster.gameObject.transform;

        PlayingFX _SpawnFX = MonoSingleton<FXManager>.Instance
            .PlayFX(mCaster.GetKnightData().m_SwitchKnightFX, mCaster.Position, Vector3.zero, FX_LIFETIME, "CombatSpecific", FADE_TIME);
        FXStartColor _FXStartColor = _SpawnFX.GetComponent<FXStartColor>();
        if (_FXStartColor != null)
        {
            _FXStartColor.SetColor(mCaster.GetKnightData().m_FXColor);
        }

        PlayingFX _SpawnHitFX = MonoSingleton<FXManager>.Instance
            .PlayFX(mCaster.GetKnightData().m_SwitchKnightImpactFX, mCaster.Position, Vector3.zero, FX_LIFETIME, "CombatSpecific", FADE_TIME);
        _SpawnHitFX.SetParent(mCaster.transform);

        _FXStartColor = _SpawnFX.GetComponent<FXStartColor>();
        if (_FXStartColor != null)
        {
            _FXStartColor.SetColor(mCaster.GetKnightData().m_FXColor);
        }

        // Grow knight
        float _NewScale = 0f;
        while (_NewScale < 1f)
        {
            _KnightTransform.localScale = new Vector3(_NewScale, 1, _NewScale);
            _NewScale += Time.deltaTime * m_PowerData.m_ShrinkSpeed;
            yield return null;
        }

        // The last step can overshoot 1, so the scale is set exactly.
        _KnightTransform.localScale = new Vector3(1, 1, 1);

        mCaster.IsListeningInput = true;

        // End power
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
    }

    /// <summary>
    /// Runs alongside WaitAndSpawnAura; with the default of 2 seconds, the explosion starts 1.4
    /// seconds after the aura.
    /// </summary>
    private IEnumerator WaitAndExplode()
    {
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeExplosion);
        Explode();
    }

    private void Explode()
    {
        // Invincibility is applied before the despawn starts, so it covers the shrink, the wait
        // and the regrow.
        m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor);

        if (m_Effect != null)
        {
            m_Effect.Init(m_EffectData);
        }

        StartCoroutine("DespawnKnight");
    }

    /// <summary>
    /// StopAllCoroutines can halt any stage midway, so scale and input are restored here. The loop
    /// sound fades over FADE_TIME on a normal end and stops at once on cancel.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_Cam != null)
        {
            m_Cam.StopCamShake();
        }

        if (m_Effect != null)
        {
            m_Effect.EndEffect();
            m_Effect = null;
        }

        if (mCaster)
        {
            mCaster.transform.localScale = Vector3.one;
            mCaster.IsListeningInput = true;
        }

        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(!a_IsPowerCanceled ? FADE_TIME : 0);
        }
    }
}
