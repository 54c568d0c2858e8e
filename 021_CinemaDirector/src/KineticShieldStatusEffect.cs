/*
 * Turns hits taken by the character into a gauge that ends in an explosion. Init subscribes to the
 * controller's hits and places a gauge effect over the character's head. Each hit fills the gauge,
 * and the gauge grows and rises as it fills. A full gauge ends the effect. EffectDone sets the
 * explosion's size, radius and damage from the gauge level. It then hits and knocks back knights
 * near the character. The explosion particles are scaled back to normal when pooled.
 */
using BelmeZa;
using UnityEngine;

public class KineticShieldStatusEffect : StatusEffect
{
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        m_Data = aData as KineticShieldStatusEffectData;

        m_Controller.HitReceived += OnHitReceived;

        m_ExplosionIntensity = 0;

        m_GaugeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Gauge, 0, "CombatSpecific");
        m_GaugeFX.transform.parent = m_Controller.VisualReference.OverheadTransform;
        m_GaugeFX.transform.localPosition = Vector3.zero;
        m_GaugeFX.transform.localScale = Vector3.one;

        ChangeScaleAndPosition(Vector3.one);

        m_CurrentGaugeLevel = 0f;
    }

    private void OnHitReceived(CharacterController aHitter, float aDamagePercent)
    {
        // If m_GaugeMaxHpPercent is 20 and a hit deals 5 percent, the gauge gains 0.25, so four
        // such hits fill it.
        m_CurrentGaugeLevel += aDamagePercent / m_Data.m_GaugeMaxHpPercent;

        ChangeScaleAndPosition(CalculateScale());

        if (m_CurrentGaugeLevel >= 1f)
        {
            // Clamping keeps the intensity at 2 or below even when one hit overfills the gauge.
            m_CurrentGaugeLevel = 1f;
            EffectDone();
        }
    }

    protected override void EffectDone()
    {
        m_Controller.HitReceived -= OnHitReceived;

        // A gauge level from 0 to 1 gives an intensity from 1 to 2.
        m_ExplosionIntensity = 1 + m_CurrentGaugeLevel;

        PlayingFX rFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Explosion, transform.position, Vector3.zero, 2, "CombatSpecific");
        rFX.OnAddedToPool += ExplosionAddedToPool;

        MonoSingleton<FXManager>.Instance.ScaleParticlesFX(rFX.gameObject, m_ExplosionIntensity);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("Ruina_LightningExplosion_SFX", transform.position);

        // A full gauge doubles the radius from 10 to 20; only layer 15 colliders are checked.
        Collider[] rColliders = Physics.OverlapSphere(transform.position, MIN_EXPLO_RADIUS * m_ExplosionIntensity, 1 << 15);

        
        for (int i = 0; i < rColliders.Length; i++)
        {
            KnightController rPlayer = rColliders[i].GetComponent<KnightController>();

            if (rPlayer != null)
            {
                // The cast truncates: a damage of 30 at intensity 1.5 deals 45, and at 1.25 it
                // deals 37.
                rPlayer.ReceiveHit(new HitData((int)(m_Data.m_ExplosionDamage * m_ExplosionIntensity), m_Controller));
                Vector3 lKnockBackDir = rPlayer.transform.position - transform.position;
                rPlayer.KnockBack(lKnockBackDir.normalized, EXPLO_KNOCKBACK);
            }
        }

        if (m_GaugeFX != null)
        {
            m_GaugeFX.AddToPool();
        }

        base.EffectDone();
    }

    private void ExplosionAddedToPool(PlayingFX aFX)
    {
        // This reverses the scale-up, so the pooled effect is reused at its normal size (for
        // example 2 and then 0.5).
        MonoSingleton<FXManager>.Instance.ScaleParticlesFX(aFX.gameObject, 1f / m_ExplosionIntensity);
    }

    private void ChangeScaleAndPosition(Vector3 aScale)
    {
        m_GaugeFX.transform.localScale = aScale;

        // The y offset equals the scale's y, so the gauge rises as it grows and stays above the
        // head.
        Vector3 lPosition = aScale;
        lPosition.x = 0;
        lPosition.z = 0;

        m_GaugeFX.transform.localPosition = lPosition;
    }

    private Vector3 CalculateScale()
    {
        // At gauge 0.5 the scale is 1 + 1.25 × 0.5 = 1.625 on each axis, and at full gauge it is
        // 2.25.
        return Vector3.one + Vector3.one * MAX_SCALE_MULTIPLICATOR * m_CurrentGaugeLevel;
    }

    private float m_CurrentGaugeLevel;
    private const float TIMER_RESET_DURATION = 15f;

    private const float MAX_SCALE_MULTIPLICATOR = 1.25f;
    
    private PlayingFX m_GaugeFX;

    private KineticShieldStatusEffectData m_Data;
    
    private const float MIN_EXPLO_RADIUS = 10f;
    private const float EXPLO_KNOCKBACK = 15f;

    private float m_ExplosionIntensity;
}
