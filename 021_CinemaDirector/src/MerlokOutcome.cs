/*
 * Keeps a spinning summoned figure on the caster that fires arcing projectiles, each exploding on
 * landing and hitting nearby targetable characters. ActivateEffects builds one shared hit and
 * fires the first shot. Each shot starts a cooldown that fires again while enough phase time
 * remains. A projectile landing calls back into OnProjectileMoveEnded, which spawns the explosion.
 * ManagePhaseDone stops the loop, the cooldown and all projectile callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MerlokOutcome : ComboPowerOutcome
{
	/// <summary>
	/// This is the number of degrees in a full turn; Shoot turns a random fraction of it into
	/// radians.
	/// </summary>
	private const float REVOLUTION = 360;

    private MerlokOutcomeData m_TypedData;

    private List<MerlokOutcomeProjectile> m_ProjectileList;

    private Coroutine m_Cooldown = null;

    private HitData m_HitData;

    private PlayingFX m_MerlokPlayingFX;
    /// <summary>
    /// The Animator comes from the activation FX's children; Shoot sets its Casting trigger and
    /// ManagePhaseDone its Exit trigger.
    /// </summary>
    private Animator m_MerlokAnimator;

    private AudioObject m_LoopSfx;

    private CharacterController m_TargetEnemy;

    private Quaternion m_LocalMerlokRotation;
    
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as MerlokOutcomeData;

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);

        // The FX lifetime is m_RemainingTime + 3 s, and Update pins it to the caster's position
        // every frame.
        m_MerlokPlayingFX = PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime + 3f, m_RemainingTime);
        m_MerlokAnimator = m_MerlokPlayingFX.GetComponentInChildren<Animator>();

        m_LocalMerlokRotation = m_MerlokAnimator.transform.localRotation;
    }

    public override void ActivateEffects()
    {
        m_ProjectileList = new List<MerlokOutcomeProjectile>();

        // The hit is built once per activation and shared by every explosion.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);

        Shoot();
    }

    private void Update()
    {
        m_MerlokPlayingFX.transform.position = m_Caster.transform.position;
    }

    private void LateUpdate()
    {
        // Rotate takes degrees and no deltaTime is applied, so m_MerlokSpeedRotation is degrees
        // per frame around the caster's up axis.
        m_MerlokPlayingFX.transform.Rotate(m_Caster.transform.up, m_TypedData.m_MerlokSpeedRotation);
    }

    private IEnumerator Cooldown()
    {
        // Frame time is counted up to m_CooldownDuration (2 s by default). The next shot fires
        // only if more than one projectile plus one explosion duration remains: 0.6 + 2 = 2.6 s
        // with defaults, so at 2.5 s left the chain stops.
        float time = 0.0f;
        while (time < m_TypedData.m_CooldownDuration)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (m_RemainingTime > m_TypedData.m_ProjectileFxDuration + m_TypedData.m_ExplosionFxDuration)
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        m_MerlokAnimator.SetTrigger("Casting");

        Vector3 targetPos;

        // The projectile FX lives m_ProjectileFxDuration (0.6 s by default), just past the 0.5 s
        // default flight.
        PlayingFX projectileFx = PlayComboFX(m_TypedData.m_ProjectileFx, m_MerlokAnimator.transform.position, Vector3.zero, m_TypedData.m_ProjectileFxDuration, -1f);
        MerlokOutcomeProjectile projectile = projectileFx.GetComponent<MerlokOutcomeProjectile>();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_ProjectileSfx, projectile.transform.position, 0f, 500f);

        // The handler is subscribed before the flight starts so the landing reaches it; the
        // handler unsubscribes itself.
        projectile.OnMoveEnded += OnProjectileMoveEnded;
        projectile.Init(m_TypedData.m_ProjectileFxTrajectoryDuration, m_TypedData.m_VerticalAnimationCurve, m_TypedData.m_HorizontalAnimationCurve, projectileFx);

        // With an enemy, the projectile homes on its overhead transform, which Move re-reads every
        // frame.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position, null, true);

        if (closestEnemy != null)
        {
            m_TargetEnemy = closestEnemy;
            targetPos = closestEnemy.Position;

            projectile.MoveTo(closestEnemy.VisualReference.OverheadTransform);
        }
        else
        {
            // The angle is random in radians from 0 to 2π. x and z each draw their own distance
            // between min and max (1 to 9 by default), so angle 0 gives x plus 1 to 9 and z
            // unchanged.
            float randomAngle = Random.value * REVOLUTION * Mathf.Deg2Rad;
            targetPos = m_Caster.Position;
            targetPos.x += Mathf.Cos(randomAngle) * Random.Range(m_TypedData.m_ProjectileMinDistance, m_TypedData.m_ProjectileMaxDistance);
            targetPos.z += Mathf.Sin(randomAngle) * Random.Range(m_TypedData.m_ProjectileMinDistance, m_TypedData.m_ProjectileMaxDistance);

            // This object's own transform is moved to the landing point and used as the target,
            // because MoveTo takes a Transform.
            transform.position = targetPos;
            projectile.MoveTo(transform);
        }

        m_ProjectileList.Add(projectile);

        // Restarting the cooldown after each shot keeps only one pending refire.
        StopCooldown();
        m_Cooldown = StartCoroutine(Cooldown());
    }

    private void StopCooldown()
    {
        if (m_Cooldown != null)
        {
            StopCoroutine(m_Cooldown);
            m_Cooldown = null;
        }
    }

    private void OnProjectileMoveEnded(MerlokOutcomeProjectile a_Projectile)
    {
        // Unsubscribing first makes this handler run at most once per subscription.
        a_Projectile.OnMoveEnded -= OnProjectileMoveEnded;

        m_ProjectileList.Remove(a_Projectile);
        AddExplosion(a_Projectile.transform.position);
    }

    private void AddExplosion(Vector3 a_Pos)
    {
        PlayingFX explosionFx = PlayComboFX(m_TypedData.m_ImpactFx, a_Pos, Vector3.zero, m_TypedData.m_ExplosionFxDuration, -1f);
        // Every targetable character within m_ExplosionFxRange (2 by default) of the landing point
        // gets the shared hit.
        CharacterController[] ennemiesInRange = CombatEnemyUtil.GetCharactersInRange(a_Pos, m_TypedData.m_ExplosionFxRange).ToArray();

        for (int i = 0; i < ennemiesInRange.Length; i++)
        {
            if (ennemiesInRange[i] != null && ennemiesInRange[i].IsTargetable())
            {
                ennemiesInRange[i].ReceiveHit(m_HitData);
            }
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop(aIsPhaseCanceled ? 0f : 0.5f);
            m_LoopSfx = null;
        }

        // Projectiles still in flight are detached, so their landings no longer trigger explosions
        // for this outcome.
        m_MerlokAnimator.SetTrigger("Exit");
        StopCooldown();

        if (m_ProjectileList != null)
        {
            for (int i = m_ProjectileList.Count, j = 0; j < i; j++)
            {
                m_ProjectileList[j].OnMoveEnded -= OnProjectileMoveEnded;
            }
            m_ProjectileList.Clear();
            m_ProjectileList = null;
        }
    }
}

public class MerlokOutcomeData : OutcomePhaseData
{
    public float m_MerlokSpeedRotation;
    public AnimationCurve m_VerticalAnimationCurve;
    public AnimationCurve m_HorizontalAnimationCurve;

    [Header("Vfx")]
    public RData m_ActivateFx;
    public RData m_ImpactFx;
    public RData m_ProjectileFx;

    [Header("Sfx")]
    public string m_ProjectileSfx = "MerlokFire_SFX";
    public string m_LoopSfx = "MerlokLoop_SFX";

    [Header("Effect")]
    public float m_ExplosionFxDuration = 2f;
    public float m_ExplosionFxRange = 2f;
    public float m_TimeBeforeMerlokRotateBack = 0.5f;

    [Header("Projectile")]
    public float m_CooldownDuration = 2f;

    public float m_ProjectileMinDistance = 1f;
    public float m_ProjectileMaxDistance = 9f;

    public float m_ProjectileFxTrajectoryDuration = 0.5f;
    public float m_ProjectileFxDuration = 0.6f;
}
