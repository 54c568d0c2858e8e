/*
 * Runs the toxic behaviour phase of a combo power: it lays a poison pool at its own position and
 * fires projectiles at enemies. A TargetHelper, refreshed in every CoroutineUpdate, finds enemies
 * inside the pool radius. Enemies that enter get a damage-over-time effect from this caster, and
 * enemies that leave have it ended. The Cooldown coroutine waits, calls AddProjectile, and
 * AddProjectile starts Cooldown again, so launches keep coming at a steady rate. Each projectile
 * reports its landing through OnMoveEnded. ManagePhaseDone stops the cooldown chain, clears the
 * targets and unsubscribes from any projectiles still in flight.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class ToxicBehavior : ComboPowerBehavior
{
  /// <summary>
  /// Degrees in a full turn. Multiplying Random.value (0 to 1) by this gives a random yaw, for
  /// example 0.25 gives 90 degrees.
  /// </summary>
  private const float COMPLETE_REVOLUTION = 360f;
  
  private ToxicBehaviorData m_TypedData;
  private HitData m_PoolHitData;
  private HitData m_ProjectileHitData;
  /// <summary>
  /// Projectiles still in flight, kept so ManagePhaseDone can unsubscribe from them. Each one
  /// removes itself here when it lands.
  /// </summary>
  private List<ToxicBehaviorProjectile> m_ProjectileList;
  private TargetHelper m_PoolTargetHelper;
  private Coroutine m_Cooldown;
  /// <summary>
  /// How long the next Cooldown run waits. It starts at m_WaitPoolFx and becomes
  /// m_ProjectileCooldown after the first wait.
  /// </summary>
  private float m_CooldownDuration;

  public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
  {
    base.InitialisePhase(aPhaseData, aPowerData);

    m_TypedData = aPhaseData as ToxicBehaviorData;
    // Both hit data objects are built once per phase and shared by every DoT effect and every
    // projectile this phase creates.
    m_PoolHitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement)
    {
      AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
      PowerColor = m_PowerData.PowerColor,
      IsCrit = true
    };
    m_ProjectileHitData = new HitData(m_TypedData.m_ProjectileFlatDamage, m_Caster, m_PowerData.m_PowerElement)
    {
      AttackPowerPercent = m_TypedData.m_ProjectileAttackPowerPercent,
      PowerColor = m_PowerData.PowerColor,
      IsCrit = true
    };
    m_ProjectileList = new List<ToxicBehaviorProjectile>();

    CreateTargetHelper();

    GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx);

    this.AddPoolFx();

    // The first launch waits for the pool delay rather than the projectile cooldown. Any Cooldown
    // still running is stopped first so that only one chain is active.
    this.m_CooldownDuration = m_TypedData.m_WaitPoolFx;
    if (m_Cooldown != null)
    {
      this.StopCoroutine(m_Cooldown);
      m_Cooldown = null;
    }
    this.m_Cooldown = this.StartCoroutine("Cooldown");
  }
  protected override void CoroutineUpdate()
  {
    base.CoroutineUpdate();

    // The helper is null once ManagePhaseDone has run, so target updates stop then.
    if (this.m_PoolTargetHelper != null)
    {
      this.m_PoolTargetHelper.UpdateTargets();
    }
  }

  #region TargetHelper
  public void CreateTargetHelper()
  {
    m_PoolTargetHelper = new TargetHelper();
    m_PoolTargetHelper.OnCharacterAdded = OnCharacterAdded;
    m_PoolTargetHelper.OnCharacterRemoved = OnCharacterRemoved;
    m_PoolTargetHelper.RefreshTargetRule = RefreshTargetRule;
  }
  public void DeleteTargetHelper()
  {
    if (m_PoolTargetHelper != null)
    {
      m_PoolTargetHelper.OnCharacterAdded = null;
      m_PoolTargetHelper.OnCharacterRemoved = null;
      m_PoolTargetHelper.RefreshTargetRule = null;

      m_PoolTargetHelper.ClearTargets();
      m_PoolTargetHelper = null;
    }
  }

  private void OnCharacterAdded(CharacterController a_Character)
  {
    // GetComponent returns only the first DoT component. If that one already belongs to this
    // caster, the character is skipped so the poison does not stack.
    DamageOverTimeEffect statusEffect = a_Character.GetComponent<DamageOverTimeEffect>();
    if (statusEffect != null && statusEffect.Caster == m_Caster)
    {
      return;
    }

    statusEffect = a_Character.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor, false);
    if (statusEffect != null)
    {
      var statusEffectData = new DamageOverTimeData
      {
        HitFrequency = m_TypedData.m_PoolDamageTick,
        m_HitData = m_PoolHitData,
        m_EffectFXPoolName = "Power",
        m_Caster = m_Caster,
        m_Duration = m_RemainingTime,
        m_StatusClass = typeof(DamageOverTimeEffect),
        m_PowerColor = m_PowerData.PowerColor,
        m_PowerElement = m_PowerData.m_PowerElement
      };

      statusEffect.Init(statusEffectData);
    }
  }
  /// <summary>
  /// Ends the damage-over-time effect that this caster applied to the target.
  /// </summary>
  private void OnCharacterRemoved(CharacterController a_Character)
  {
    foreach (DamageOverTimeEffect statusEffect in a_Character.GetComponents<DamageOverTimeEffect>())
    {
      if (statusEffect.Caster == m_Caster)
      {
        statusEffect.EndEffect();
        break;
      }
    }
  }

  private List<CharacterController> RefreshTargetRule()
  {
    // The target set is all enemies within m_PoolFxRadius of the pool centre. The helper compares
    // it with the previous set to raise the add and remove callbacks.
    return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_PoolFxRadius);
  }
  #endregion TargetHelper

  public override void ActivateEffects()
  {
  }

  #region Pool FX
  private void AddPoolFx()
  {
    PlayComboFX(m_TypedData.m_PoolFx, transform.position, new Vector3(0f, UnityEngine.Random.value * COMPLETE_REVOLUTION, 0f), m_RemainingTime + 3f, m_RemainingTime);
  }
  #endregion Pool FX

  #region Projectiles
  private void AddProjectile()
  {
    GameAudioManager.Instance.Play2DSound(m_TypedData.m_LaunchSfx);

    PlayingFX playingFx = PlayComboFX(m_TypedData.m_ProjectileFx, transform.position, Vector3.zero, m_TypedData.m_ProjectileFxDuration);
    ToxicBehaviorProjectile projectile = playingFx.gameObject.GetComponent<ToxicBehaviorProjectile>();
    // Picks an arc height evenly between the min and max. With min 5, max 10 and a random value of
    // 0.4, this gives 0.4 * 5 + 5 = 7.
    float newY = (UnityEngine.Random.value * (m_TypedData.m_ProjectileMaxY - m_TypedData.m_ProjectileMinY)) + m_TypedData.m_ProjectileMinY;
    projectile.Init(m_TypedData.m_ProjectileDuration, m_TypedData.m_ProjectileFxRadius, newY,
                    m_TypedData.m_AnimationCurveY, m_TypedData.m_AnimationCurveXZ, playingFx, m_ProjectileHitData);
    projectile.OnMoveEnded += OnProjectileMoveEnded;

    // Aims at a random enemy if there is one. Otherwise the projectile flies to a random point
    // within m_ProjectileDistance of the pool.
    CharacterController target = CombatEnemyUtil.GetRandomEnemy();
    if (target != null)
    {
      projectile.Move(target.transform);
    }
    else
    {
      projectile.Move(CombatEnemyUtil.GetRandomPositionAroundPosition(transform.position, m_TypedData.m_ProjectileDistance));
    }
    m_ProjectileList.Add(projectile);

    // Restarting Cooldown here keeps the chain going: after each launch, the next one comes
    // m_ProjectileCooldown seconds later.
    if (m_Cooldown != null)
    {
      StopCoroutine(m_Cooldown);
      m_Cooldown = null;
    }
    m_Cooldown = StartCoroutine("Cooldown");
  }
  private void OnProjectileMoveEnded(ToxicBehaviorProjectile a_Projectile)
  {
    GameAudioManager.Instance.Play2DSound(m_TypedData.m_LandSfx);

    // Unsubscribes before the fx goes back to the pool, so a reused projectile does not call this
    // behaviour again.
    a_Projectile.OnMoveEnded -= OnProjectileMoveEnded;
    m_ProjectileList.Remove(a_Projectile);

    PlayComboFX(m_TypedData.m_GroundSplashFx, a_Projectile.transform.position, new Vector3(0f, UnityEngine.Random.value * COMPLETE_REVOLUTION, 0f), m_TypedData.m_ImpactFxFadeDuration, m_TypedData.m_ImpactFxFadeDuration);

    a_Projectile.Fx.AddToPool();
  }

  private IEnumerator Cooldown()
  {
    float time = 0f;
    while (time < m_CooldownDuration)
    {
      time += Time.deltaTime;
      yield return null;
    }

    m_CooldownDuration = m_TypedData.m_ProjectileCooldown;
    // No launch happens if the projectile fx would outlast the phase, and this also ends the
    // chain. With 1.5 s left and a 1.6 s fx duration, nothing more is launched.
    if (m_RemainingTime > m_TypedData.m_ProjectileFxDuration)
    {
      AddProjectile();
    }
  }
  #endregion Projectiles

  #region Phase Done
  public override void ManagePhaseDone(bool aIsPhaseCanceled)
  {
    if (m_Cooldown != null)
    {
      StopCoroutine(m_Cooldown);
      m_Cooldown = null;
    }

    DeleteTargetHelper();

    if (m_ProjectileList != null)
    {
      // Unsubscribing means projectiles that land after the phase ends do not touch the cleared
      // list or play sounds.
      for (int i = 0, count = m_ProjectileList.Count; i < count; ++i)
      {
        m_ProjectileList[i].OnMoveEnded -= OnProjectileMoveEnded;
      }

      m_ProjectileList.Clear();
      m_ProjectileList = null;
    }
  }
  #endregion Phase Done

}
