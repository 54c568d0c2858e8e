using System.Collections;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Cleansing Rain power: spawns a dome that heals and protects the caster,
/// and a rain that damages the enemies over time.
/// </summary>
public class CleansingRainPower : Power
{
    private const float START_DOME_DELAY = 1.0f; // 1 sec
    private const float FADE_OUT_DELAY = 2.0f; // 2 sec

    private CleansingRainData m_TypedPowerData;

    private PlayingFX m_DomeFX;
    private PlayingFX m_RainFX;
    private AudioObject m_LoopSFX;
    private EffectZone m_EffectZone;
    //////////////////////////////////////////////////////////////////////
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as CleansingRainData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /// <summary>
    /// Unleashs the power.
    /// </summary>
    public override void UnleashPower()
    {
        // Call the base class because it contains useful stuff
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActiveSFX, mCaster.transform.position);

        // Play a ring to show that the power appeared
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, m_TypedPowerData.m_BeamDuration);
        fx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_SkyBeamFXColors);

        PlayingFX beamFX = PlayPowerFX(m_TypedPowerData.m_SkyBeamFX, mCaster.transform.position, Vector3.zero, m_TypedPowerData.m_BeamDuration);
        ParticleSystem.MainModule main = beamFX.GetComponentInChildren<ParticleSystem>().main;
        main.startColor = m_TypedPowerData.m_SkyBeamFXColors[0].m_Color;

        StartCoroutine(SpawnDome());
    }

    private IEnumerator SpawnDome()
    {
        yield return new WaitForSeconds(START_DOME_DELAY);

        //Spawning Dome FX, Rain FX, and Audio
        m_DomeFX = PlayPowerFX(m_TypedPowerData.m_DomeFX, CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, 3f, 0f, 0.7f), Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime, MonoSingleton<PowerActivationManager>.Instance.RemainingTime - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_RainFX = PlayPowerFX(m_TypedPowerData.m_RainFX, GetWorldPosAtViewportPoint(0.5f, 0.5f), Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime, MonoSingleton<PowerActivationManager>.Instance.RemainingTime - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSFX, m_DomeFX.transform);

        // Callback
        if (m_LoopSFX != null )
        {
            // Clears the reference once the loop ends so ManagePowerDone won't fade a finished
            // sound.
            m_LoopSFX.SetPlayingCompleteCallback(aAudioObject =>
            {
                m_LoopSFX = null;
            });
        }

        // Must follow spawning, since both methods read components from m_DomeFX and m_RainFX.
        ApplyHealEffect();
        ApplyDamage();
    }

    Vector3 GetWorldPosAtViewportPoint(float vx, float vy)
    {
        Ray ray = CombatManager.Instance.GetCamera.ViewportPointToRay(new Vector3(vx, vy, 0));
        Plane p = new Plane(Vector3.up, Vector3.zero);
        float dist;
        // Plane at y=0; if the ray misses it, dist stays 0 and the camera origin is returned.
        p.Raycast(ray, out dist);

        return ray.GetPoint(dist);
    }

    /// <summary>
    /// Applies the heal effect to the zone.
    /// </summary>
    private void ApplyHealEffect()
    {
        m_EffectZone = m_DomeFX.GetComponent<EffectZone>();
        m_EffectZone.OnCharacterAdded += OnKnightEnter;
        m_EffectZone.OnCharacterRemoved += OnKnightExit;

        // Add an heal effect every 1s
        HealEffectData effect = new HealEffectData(m_TypedPowerData.m_HealPer, m_TypedPowerData.m_HealFrequence, 0);
        effect.m_StatusClass = typeof(HealEffect);
        effect.m_Duration = GetDuration();
        effect.m_Caster = mCaster;
        m_EffectZone.AddStatus(effect);

        // Add an invincibility effect
        StatusEffectData invincibiltyEffect = new StatusEffectData();
        invincibiltyEffect.m_StatusClass = typeof(InvincibilityEffect);
        invincibiltyEffect.m_Duration = GetDuration();
        invincibiltyEffect.m_Caster = mCaster;
        m_EffectZone.AddStatus(invincibiltyEffect);
    }

    /// <summary>
    /// Sets the target not targetable when a character enter the zone
    /// </summary>
    /// <param name="aOther"></param>
    void OnKnightEnter(CharacterController aOther)
    {
        // Each handler unsubscribes itself, so only the first enter and first exit change
        // targetability.
        m_EffectZone.OnCharacterAdded -= OnKnightEnter;
        mCaster.IsKnightTargetable = false;
    }

    /// <summary>
    /// Sets the target targetable when a character leave the zone
    /// </summary>
    /// <param name="aOther"></param>
    void OnKnightExit(CharacterController aOther)
    {
        m_EffectZone.OnCharacterRemoved -= OnKnightExit;
        mCaster.IsKnightTargetable = true;
    }

    /// <summary>
    /// Applies the damage.
    /// </summary>
    private void ApplyDamage()
    {
        // The hit data
        HitData hit = new HitData(m_TypedPowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        hit.PowerColor = mPowerData.PowerColor;
        hit.AttackPowerPercent = m_TypedPowerData.m_AP;

        // Define the Dot
        DamageOverTimeData dotData = new DamageOverTimeData();
        dotData.HitFrequency = m_TypedPowerData.m_DamageFrequence;
        dotData.m_HitData = hit;
        dotData.m_OnHitCallback = OnHitEnemy;
        dotData.m_PowerColor = mPowerData.PowerColor;
        dotData.m_StatusClass = typeof(DamageOverTimeEffect);

        EffectZone dotEffectZone = m_RainFX.GetComponent<EffectZone>();
        dotEffectZone.AddStatus(dotData);
    }

    /// <summary>
    /// Called when an enemy is hit.
    /// </summary>
    /// <param name="aEnemy">A enemy.</param>
    private void OnHitEnemy(CharacterController aEnemy, HitData aHitData)
    {
        PlayPowerFX(m_TypedPowerData.m_SparkDmgFX, aEnemy.transform.position, Vector3.zero, 1.0f);
    }

    /// <summary>
    /// Manages the power done.
    /// </summary>
    /// <param name="a_IsPowerCanceled">If set to <c>true</c> power canceled.</param>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            // Restored unconditionally so the caster is never left untargetable after the power.
            mCaster.IsKnightTargetable = true;
        }

        if (m_EffectZone != null)
        {
            m_EffectZone.OnCharacterAdded -= OnKnightEnter;
            m_EffectZone.OnCharacterRemoved -= OnKnightExit;
        }

        // To avoid the dome disapearing before the Rain,
        // and call twice if stopping by EventsFX
        if (a_IsPowerCanceled && m_DomeFX != null)
        {
            m_DomeFX.AddToPool();
            m_DomeFX = null;
        }

        // Fade out the SFX
        if (m_LoopSFX != null)
        {
            m_LoopSFX.FadeOut(FADE_OUT_DELAY);
            m_LoopSFX = null;
        }
    }
}
