/*
 * Runs a charge power that grows a sphere around the caster when the caster hits enemies and
 * shrinks it when the caster is hit, then detonates it to damage every targetable enemy. Cast
 * reads the typed data and passes UnleashPower to the caster as the callback. UnleashPower resets
 * state, starts the sounds and effects, and subscribes to the caster's hit events. Update fires
 * the explosion once, near the end of the power. m_Accumulation, a charge ratio kept in [0,1], is
 * shared by the sphere size, the explosion size and the damage. ManagePowerDone unsubscribes the
 * handlers and stops the loop sound.
 */
using BelmeZa;
using UnityEngine;

public class InvertedChargePower : Power
{
    private InvertedChargeData m_TypedPowerData;
    private InvertedChargeSphere m_Sphere;
    private AudioObject m_LoopSfx;
    /// <summary>
    /// Charge ratio clamped to [0,1]. It sets the sphere scale and emission, the explosion FX
    /// scale, and the flat and percent damage.
    /// </summary>
    private float m_Accumulation;
    /// <summary>
    /// Remaining time at which the explosion fires. It equals the explosion FX duration, so the
    /// explosion FX plays out over the last part of the power.
    /// </summary>
    private float m_TimeBuffer;
    /// <summary>
    /// Stops the explosion from firing twice. ManagePowerDone also sets it, so a finished power
    /// cannot explode.
    /// </summary>
    private bool m_IsExplosionStarted;

    public override void Cast()
    {
        // UnleashPower runs later as the cast callback and reads this typed data, so it must be
        // set before CastPower.
        m_TypedPowerData = mPowerData.SpecificData as InvertedChargeData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // State is reset on every unleash, so the charge and the explosion flag start fresh each
        // time.
        m_IsExplosionStarted = false;
        m_TimeBuffer = m_TypedPowerData.m_ExplosionFxDuration;
        m_Accumulation = 0;
        m_Sphere = null;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);

        // The completion callback clears the reference once the loop ends, so ManagePowerDone only
        // stops a sound that is still held.
        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback(x =>
            {
                m_LoopSfx = null;
            });
        }

        // The sphere is created before the hit events are subscribed below, because
        // ChangeSphereScale dereferences m_Sphere on the first hit.
        AddAuraFx();
        AddSphereFx();

        mCaster.OnReceiveHit += OnReceiveHit;
        mCaster.OnHitEnemy += OnEnemyHit;
    }

    private void OnEnemyHit(GameObject aEnemy, HitData aHitData)
    {
        ChangeSphereScale(m_TypedPowerData.m_IncrementingValue);
    }

    private void Update()
    {
        if (m_Sphere != null)
        {
            // Example: with 10 s of power and a 1.5 s explosion FX, the explosion fires on the
            // first frame where RemainingTime is 1.5 or less.
            if (RemainingTime <= m_TimeBuffer && m_IsExplosionStarted == false)
            {
                m_IsExplosionStarted = true;
                AddExplosion();
            }

            if (m_IsExplosionStarted == true)
                return;
        }
    }

    private void OnReceiveHit(HitData a_HitData)
    {
        ChangeSphereScale(m_TypedPowerData.m_DecrementingValue, true);
    }

    private void ChangeSphereScale(float a_Amount, bool a_IsHurt = false)
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ShrinkSfx);

        // A hurt always lowers the charge, because the absolute value is subtracted whatever the
        // sign in the data. Example: 0.9 + 0.3 = 1.2, clamped to 1; a hit taken with a decrement
        // of 0.5 then leaves 0.5.
        m_Accumulation += a_IsHurt ? -Mathf.Abs(a_Amount) : a_Amount;
        m_Accumulation = m_Accumulation <= 1 ? m_Accumulation : 1;
        m_Accumulation = m_Accumulation >= 0 ? m_Accumulation : 0;

        m_Sphere.ChangeScale(m_Accumulation);
        m_Sphere.StartScale();

        // The up or down pixel effect is picked from the sign of a_Amount, not from a_IsHurt.
        AddPixelFx(a_Amount > 0);
    }

    private void AddAuraFx()
    {
        // The aura lives for the remaining time plus m_WaitingTimeFadeParticules, and SimpleFollow
        // keeps it on the caster's visual.
        GameObject aura = PlayPowerFX(m_TypedPowerData.m_AuraFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime).gameObject;

        SimpleFollow following = aura.GetComponent<SimpleFollow>();
        following.m_Target = mCaster.VisualTransform;
    }

    private void AddSphereFx()
    {
        // Example: 10 s remaining, a 1.5 s explosion FX and a 0.2 s offset give 8.7 s, so the
        // sphere lasts until about the moment the explosion starts.
        float duration = RemainingTime - m_TypedPowerData.m_ExplosionFxDuration + m_TypedPowerData.m_SphereFxDurationOffset;

        GameObject powerFx = PlayPowerFX(m_TypedPowerData.m_SphereFx, mCaster.VisualTransform.position, Vector3.zero, duration).gameObject;

        m_Sphere = powerFx.GetComponent<InvertedChargeSphere>();
        // Init's first parameter is the sphere's scale tween duration, taken here from
        // m_IncrementingValueThick. The last argument is the emission range, max minus min.
        m_Sphere.Init(m_TypedPowerData.m_IncrementingValueThick, m_TypedPowerData.m_SphereFxMaxScale, m_TypedPowerData.m_SphereFxMinEmit, m_TypedPowerData.m_SphereFxMaxEmit - m_TypedPowerData.m_SphereFxMinEmit);

        // Parenting makes the sphere move with the caster. The offset is added after parenting, so
        // it applies in the visual's local space.
        powerFx.transform.SetParent(mCaster.VisualTransform);
        powerFx.transform.localPosition += m_TypedPowerData.m_SphereFxPositionOffset;
    }

    private void AddPixelFx(bool a_IsIncrementing)
    {
        GameObject pixelFx = PlayPowerFX(a_IsIncrementing ? m_TypedPowerData.m_PixelUpFx : m_TypedPowerData.m_PixelDownFx, mCaster.VisualTransform.position, Vector3.zero, m_TypedPowerData.m_PixelFxDuration).gameObject;

        SimpleFollow following = pixelFx.GetComponent<SimpleFollow>();
        following.m_Target = mCaster.VisualTransform;
    }

    private void AddExplosion()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ExplodeSfx);

        //Explode
        HitEnemies();

        // Uses the sphere's position, so m_Sphere must be non-null; Update only calls this while
        // it is.
        GameObject explosionFX = PlayPowerFX(m_TypedPowerData.m_ExplosionFx, m_Sphere.transform.position, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration).gameObject;

        GameObject childFX = explosionFX.GetComponent<FXReference>().ChildFx;
        float scaleInterval = m_TypedPowerData.m_ExplosionFxMaxScale - m_TypedPowerData.m_ExplosionFxMinScale;
        // Example: min 1, max 3 and charge 0.5 give a child scale of 1 + 0.5 × 2 = 2.
        float newScale = m_TypedPowerData.m_ExplosionFxMinScale + (m_Accumulation * scaleInterval);

        childFX.transform.localScale = Vector3.one * newScale;

        // Unsubscribing here stops hits after the explosion from changing the charge.
        mCaster.OnReceiveHit -= OnReceiveHit;
        mCaster.OnHitEnemy -= OnEnemyHit;
    }

    private void HitEnemies()
    {
        //Calculation
        float flatDamageInterval = (m_TypedPowerData.m_MaxFlatDamage - m_TypedPowerData.m_MinFlatDamage);

        // Example: min 10, max 50 and charge 0.25 give RoundToInt(40 × 0.25) = 10, plus 10, so 20
        // flat damage.
        int flatdmg = Mathf.RoundToInt(flatDamageInterval * m_Accumulation);
        flatdmg += m_TypedPowerData.m_MinFlatDamage;

        float percentInterval = m_TypedPowerData.m_MaxAttackPercent - m_TypedPowerData.m_MinAttackPercent;
        float percent = m_TypedPowerData.m_MinAttackPercent + (percentInterval * m_Accumulation);

        // One HitData instance is built and passed to every enemy.
        HitData hitResult = new HitData(flatdmg, mCaster, mPowerData.m_PowerElement);
        hitResult.AttackPowerPercent = percent;
        hitResult.PowerColor = mPowerData.PowerColor;

        //APPLICATION
        CharacterController[] enemies = CombatEnemyUtil.GetTargetableEnemyList().ToArray();

        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].ReceiveHit(hitResult);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
            mCaster.OnHitEnemy -= OnEnemyHit;
        }

        // Also blocks Update from starting an explosion after the power has ended.
        m_IsExplosionStarted = true;

        if (m_LoopSfx != null)
        {
            // A normal end fades the loop out over m_LoopSfxFadeOut; a cancel stops it at once.
            m_LoopSfx.Stop(!a_IsPowerCanceled ? m_TypedPowerData.m_LoopSfxFadeOut : 0);
        }

        if (m_Sphere != null)
        {
            // Clearing the sphere also turns off Update's explosion check.
            m_Sphere = null;
        }
    }
}
