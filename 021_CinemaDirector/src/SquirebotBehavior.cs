/*
 * Behavior phase that spawns a large squirebot FX and, after each fixed delay, dashes it at the
 * enemy with the most enemies in knockback radius, or at a random nearby point when there is no
 * target. When a dash completes, it shakes the camera, plays impact FX and hits every enemy in
 * range. The dash target is squished if not already squished, the others are knocked back, and all
 * receive the same hit. ActivateEffects must run before CoroutineUpdate can dash, since it sets
 * m_CanDash and the dupe. ManagePhaseDone unhooks the completion handler.
 */
using System;
using BelmeZa;
using UnityEngine;

public class SquirebotBehavior : ComboPowerBehavior
{
    private SquirebotBehaviorData m_TypedData;
    private HitData m_HitData;
    private SquirebotDupe m_FatSquire;
    private float m_NextDashTime;
    private bool m_CanDash;
    private CombatCamera m_CombatCam;
    private CharacterController m_DashTarget;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as SquirebotBehaviorData;
        // The colour passed to CreateComboHitData is yellow; PowerColor is then set explicitly
        // from the power data.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
        m_HitData.PowerColor = aPowerData.PowerColor;
        m_CombatCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
    }

    public override void ActivateEffects()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_BehaviorAppear_SFX, 1f, 0f);
        // The FX lives for duration plus fadeout and starts fading at duration: with defaults, 6 s
        // total, fading from 5 s.
        PlayingFX fatSquireContainer = PlayComboFX(m_TypedData.m_FatSquireFX, transform.position, Vector3.zero, m_TypedData.m_FatSquireDuration + m_TypedData.m_FatSquireFadeoutDuration, m_TypedData.m_FatSquireDuration);
        // The dupe script is taken from slot 0 of the FX's FXReference and given the FX transform
        // and params it moves with.
        m_FatSquire = fatSquireContainer.GetComponent<FXReference>().GetSpecificScript(0) as SquirebotDupe;
        m_FatSquire.m_Transform = fatSquireContainer.transform;
        m_FatSquire.m_Params = m_TypedData.m_SquirebotParams;
        m_FatSquire.OnDashCompleted += OnFatSquireDashCompleted;
        m_CanDash = true;
        // The first dash comes no sooner than one delay after activation.
        m_NextDashTime = Time.time + m_TypedData.m_DelayBetweenDash;
    }

    protected override void CoroutineUpdate()
    {
        if (m_CanDash && Time.time > m_NextDashTime)
        {
            // The next time is reset before a target is chosen, so the interval is counted from
            // each dash request, not from the dash's end.
            m_NextDashTime = Time.time + m_TypedData.m_DelayBetweenDash;
            m_DashTarget = GetBestTarget();
            if (m_DashTarget != null)
            {
                m_FatSquire.Dash(m_DashTarget.Position);
            }
            else
            {
                // Random.value is in [0, 1], so the offset is 0 to 8 on x and z only: values 0.25
                // and 0.5 give (2, 0, 4).
                m_FatSquire.Dash((new Vector3(UnityEngine.Random.value, 0f, UnityEngine.Random.value) * 8f) + this.transform.position);
            }
        }
    }

    private void OnFatSquireDashCompleted(SquirebotDupe aFatSquire)
    {
        if (m_CombatCam != null)
        {
            m_CombatCam.AddCameraShake(m_TypedData.m_CameraShake);
        }
        // Impact FX is placed where the dupe is when the dash completes.
        PlayComboFX(m_TypedData.m_DashImpactFX, m_FatSquire.Position, Vector3.zero, m_TypedData.m_DashImpactDuration + m_TypedData.m_DashImpactFadeoutDuration, m_TypedData.m_DashImpactDuration);
        FunctionUtil.uForEach<CharacterController>(CombatEnemyUtil.FindEnemiesInRange(m_FatSquire.Position, m_TypedData.m_KnockbackRadius), delegate(CharacterController aCharacter)
        {
            // After a random-point dash m_DashTarget is null, so every enemy in range is knocked
            // back instead.
            if (aCharacter == m_DashTarget)
            {
                SquishedEffect squish = aCharacter.gameObject.GetComponent<SquishedEffect>();
                // An existing squish is left alone; the character still takes the hit below.
                if (squish == null)
                {
                    squish = aCharacter.AddStatusEffect<SquishedEffect>(m_PowerData.PowerColor, false);
                    if (squish != null)
                    {
                        StatusEffectData squishedData = new StatusEffectData
                        {
                            m_StatusClass = typeof(SquishedEffect),
                            m_Duration = m_TypedData.m_DashSquishedDuration,
                            m_PowerElement = m_PowerData.m_PowerElement
                        };
                        squish.Init(squishedData);
                    }
                }
            }
            else
            {
                aCharacter.KnockBack(m_TypedData.m_KnockbackForce, m_FatSquire.Position, m_TypedData.m_KnockbackRadius);
            }
            // Every enemy in range, the target included, takes the hit after its squish or
            // knockback.
            aCharacter.ReceiveHit(m_HitData);
        });
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // The camera shake is cut only when the phase is cancelled.
        if (aIsPhaseCanceled && m_CombatCam != null)
        {
            m_CombatCam.StopCamShake();
        }
        if (m_FatSquire != null)
        {
            m_FatSquire.OnDashCompleted -= OnFatSquireDashCompleted;
        }
    }

    /// <summary>
    /// Each targetable enemy is scored by how many enemies lie within knockback radius of it. A
    /// higher score replaces the best, and a tie replaces it on a coin flip: scores A 3, B 3, C 1
    /// give A, then B with chance one half, and C never wins. An empty list gives null.
    /// </summary>
    public CharacterController GetBestTarget()
    {
        CharacterController bestTarget = null;
        // Starting at 0 means the first candidate with any neighbours always wins over nothing,
        // while a zero-score candidate is picked only by a tie flip.
        int bestCount = 0;
        int count = 0;
        FunctionUtil.uForEach<CharacterController>(CombatEnemyUtil.GetTargetableEnemyList(), delegate(CharacterController aCharacter)
        {
            count = CombatEnemyUtil.FindEnemiesInRange(aCharacter.Position, m_TypedData.m_KnockbackRadius).Count;
            if (count > bestCount)
            {
                bestCount = count;
                bestTarget = aCharacter;
            }
            else if (count == bestCount && UnityEngine.Random.value > .5f)
            {
                bestCount = count;
                bestTarget = aCharacter;
            }
        });
        return bestTarget;
    }
}
