/*
 * Defines the Touchdown power and its tunable data. A ball effect appears at a random spot near
 * the center. After a delay the caster jumps onto it, invincible and without input or physics.
 * After landing they ride the ball's target child, and the ball then explodes and hits nearby
 * enemies. Control flows from UnleashPower through the JumpOnBall, MoveKnightToBall and
 * WaitForFallDone coroutines. WaitAndResetTimeScale runs alongside to apply a short slow-motion
 * window. m_CurrentTimescale remembers the slow-motion value, so pause and resume restore it
 * instead of 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Designer-tuned values for TouchdownPower. Delays and durations are in seconds, and the timescale
/// is a multiplier on Unity's Time.timeScale.
/// </summary>
public class TouchdownData : PowerData
{
    public CamShake m_CamShake;

    public int m_FlatBaseDmg = 150;
    public float m_AttackPower = 15;
    public float m_ExplosionRange = 12f;
    public float m_BulletTimeDuration = 0.5f;
    public float m_BulletTimeStartDelay = 0.5f;
    public float m_BulletTimeScale = 0.8f;
    public float m_DelayBeforeEnablingKnight = 1f;
    public float m_DelayBeforeJump = 0.5f;
    public float m_JumpDuration = 0.8f;

    /// <summary>
    /// m_JumpCurve is sampled on 0..1 jump progress; m_HeightCurve is sampled on elapsed seconds.
    /// </summary>
    public AnimationCurve m_JumpCurve = new AnimationCurve();
    public AnimationCurve m_HeightCurve = new AnimationCurve();

    public RData m_BallFX;
    public RData m_ExplosionFX;
    public RData m_ShockwaveFX;
    public RData m_HitFX;
    public RData m_ConfettiFX;
    public RData m_FireworksFX;
    public RData m_BurstFX;

    /// <summary>
    /// Colors applied to the burst and explosion effects through SetFxColor.
    /// </summary>
    public List<FXColor> m_BurstColors = new List<FXColor>();
    public List<FXColor> m_ExplosionColors = new List<FXColor>();
}

public class TouchdownPower : Power
{
    private const string APPEAR_SFX = "Touchdown_Appear";
    private const string JUMP_SFX = "Touchdown_Jump";
    private const string EXPLODE_SFX = "Touchdown_Explode";
    private const string CELEBRATION_SFX = "Touchdown_Celebration";

    private const float TOUCH_LIFETIME = 1f;
    private const float EXPLOSION_FXS_LIFETIME = 2f;
    private const float BALL_LIFETIME = 3f;

    private TouchdownData m_PowerData;

    private PlayingFX m_Ball;
    private PlayingFX m_HitFX;

    /// <summary>
    /// Child 0 of the ball effect: the landing point the caster moves to and is then parented
    /// under.
    /// </summary>
    private Transform m_Target;
    
    /// <summary>
    /// Animator on child 1 of the ball, which receives the Touchdown trigger.
    /// </summary>
    private Animator m_Animator;

    private Vector3 m_SpawnPos;

    private StatusEffectData m_InvincibleData;
    private InvincibilityEffect m_InvincibleEffect;

    private HitData m_HitData;

    private CombatCamera m_Cam;

    /// <summary>
    /// Last timescale set by this power, so OnResumed can restore it after a pause.
    /// </summary>
    private float m_CurrentTimescale = 1f;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as TouchdownData;

        mCaster.CastPower(mPowerData.PowerID, new Action(UnleashPower));
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_AttackPower,
            PowerColor = mPowerData.PowerColor
        };

        // Invincibility covers the rest of the power after the jump starts; for example, a 5 s
        // duration and a 0.5 s jump delay give 4.5 s.
        m_InvincibleData = new StatusEffectData()
        {
            m_Duration = GetDuration() - m_PowerData.m_DelayBeforeJump,
            m_StatusClass = typeof(StatusEffect)
        };

        // Both handlers are removed in ManagePowerDone.
        MonoSingleton<CombatManager>.Instance.GamePaused += OnPaused;
        MonoSingleton<CombatManager>.Instance.GameResumed += OnResumed;

        m_SpawnPos = GetRandomPositionAroundCenter();

        // Must run before JumpOnBall, which reads m_Ball and m_Target.
        SetupBallFX();

        StartCoroutine("JumpOnBall");
    }

    private IEnumerator JumpOnBall()
    {
        // WaitForSeconds uses scaled time, so these waits stretch in real time while the
        // slow-motion window is active.
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeJump);
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(JUMP_SFX, mCaster.transform);

        mCaster.transform.LookAt(m_Ball.transform.position);
        mCaster.GetAnimator().Play("DragonStrike");
        // Locks the caster before moving them by script, so physics and input do not fight the
        // jump.
        DisableKnight();

        // Both coroutines start on the same frame, so the slow-motion window overlaps the jump.
        StartCoroutine("WaitAndResetTimeScale");
        StartCoroutine("MoveKnightToBall");
    }

    private IEnumerator WaitForFallDone()
    {
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeEnablingKnight);
        EnableKnight();

        // The hit effect and the ball go back to the pool here; the later sounds still read the
        // ball's transform position.
        m_HitFX.AddToPool();

        m_Ball.AddToPool();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLODE_SFX, m_Ball.transform.position);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CELEBRATION_SFX, m_Ball.transform.position);

        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_PowerData.m_CamShake);
        }
        PlayPowerFX(m_PowerData.m_ExplosionFX, m_SpawnPos, Vector3.zero, EXPLOSION_FXS_LIFETIME).SetFxColor(m_PowerData.m_ExplosionColors);
        PlayPowerFX(m_PowerData.m_ShockwaveFX, m_SpawnPos, Vector3.zero, EXPLOSION_FXS_LIFETIME);

        PlayPowerFX(m_PowerData.m_FireworksFX, m_SpawnPos, Vector3.zero, EXPLOSION_FXS_LIFETIME);
        // Confetti lasts as long as the manager's remaining power time, plus the fade time.
        PlayPowerFX(m_PowerData.m_ConfettiFX, m_SpawnPos, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        HitEnemies();
    }

    private IEnumerator MoveKnightToBall()
    {
        float timer = 0f;
        float y = 0f;

        Vector3 startPos = mCaster.Position;
        // The target is sampled once, so the jump heads for where the landing point was when it
        // started.
        Vector3 posToGo = m_Target.position;

        while (timer < m_PowerData.m_JumpDuration)
        {
            // Time.deltaTime is scaled, so the jump slows during the slow-motion window.
            timer += Time.deltaTime;

            y = Mathf.Lerp(startPos.y, posToGo.y, m_PowerData.m_HeightCurve.Evaluate(timer));

            // Progress is normalized: with m_JumpDuration 0.8, after 0.4 s the curve is evaluated
            // at 0.5. The last frame can pass 1, because the loop exits only after timer reaches
            // the duration.
            mCaster.transform.position = Vector3.Lerp(startPos, posToGo, m_PowerData.m_JumpCurve.Evaluate(timer / m_PowerData.m_JumpDuration));
            mCaster.transform.position.Set(mCaster.Position.x, y, mCaster.Position.z); ;

            yield return null;
        }

        m_HitFX = PlayPowerFX(m_PowerData.m_HitFX, m_Target.position, Vector3.zero, TOUCH_LIFETIME);
        m_HitFX.transform.SetParent(m_Target);
        
        // Resets the caster's rotation and parents them to the landing point, so they ride the
        // ball during the Touchdown animation.
        mCaster.transform.rotation = Quaternion.identity;
        mCaster.transform.SetParent(m_Target);

        m_Animator.SetTrigger("Touchdown");
        StartCoroutine("WaitForFallDone");
    }

    private IEnumerator WaitAndResetTimeScale()
    {
        yield return new WaitForSeconds(m_PowerData.m_BulletTimeStartDelay);
        SetTimeScale(m_PowerData.m_BulletTimeScale);
        yield return new WaitForSeconds(m_PowerData.m_BulletTimeDuration);
        // Restores normal speed through SetTimeScale, which also updates the value a resume will
        // restore.
        SetTimeScale(1f); ;
    }

    private void SetupBallFX()
    {
        PlayPowerFX(m_PowerData.m_BurstFX, m_SpawnPos, Vector3.zero, BALL_LIFETIME).SetFxColor(m_PowerData.m_BurstColors);
        m_Ball = PlayPowerFX(m_PowerData.m_BallFX, m_SpawnPos, Vector3.zero, GetDuration());

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, m_Ball.transform.position);

        FXReference reference = m_Ball.GetComponent<FXReference>();
        // The ball prefab must have an FXReference with at least two specific children.
        m_Target = reference.GetSpecificChild(0).transform;
        m_Animator = reference.GetSpecificChild(1).GetComponent<Animator>();
    }

    private void HitEnemies()
    {
        List<CharacterController> enemyList = CombatEnemyUtil.FindEnemiesInRange(m_Ball.transform.position, m_PowerData.m_ExplosionRange);

        for (int i = 0; i < enemyList.Count; i++)
        {
            // Entries that are not EnemyController instances are skipped.
            EnemyController enemy = enemyList[i] as EnemyController;
            if (enemy != null)
            {
                enemy.ReceiveHit(m_HitData);
            }
        }
    }

    private void DisableKnight()
    {
        // If the status effect cannot be added, no invincibility is applied and EnableKnight skips
        // ending it.
        m_InvincibleEffect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor);

        if (m_InvincibleEffect != null)
        {
            m_InvincibleEffect.Init(m_InvincibleData);
        }

        mCaster.IsListeningInput = false;
        mCaster.DisablePhysics();
    }

    private void EnableKnight()
    {
        // Unparents the caster from the ball before turning physics back on.
        mCaster.transform.SetParent(null);
        mCaster.EnablePhysics();
        mCaster.IsListeningInput = true;
        if (m_InvincibleEffect != null)
        {
            m_InvincibleEffect.EndEffect();
        }
    }

    private void SetTimeScale(float aValue)
    {
        Time.timeScale = aValue;
        // Kept so a pause during slow motion can resume at 0.8 rather than 1.
        m_CurrentTimescale = Time.timeScale;
    }

    private void OnPaused()
    {
        Time.timeScale = 0f;
    }

    private void OnResumed()
    {
        Time.timeScale = m_CurrentTimescale;
    }

    /// <summary>
    /// Cleanup runs whether the power finished or was canceled. It restores the timescale and
    /// re-enables the caster even if the jump was interrupted. Camera shake is stopped only when
    /// the power was canceled.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        MonoSingleton<CombatManager>.Instance.GamePaused -= OnPaused;
        MonoSingleton<CombatManager>.Instance.GameResumed -= OnResumed;

        SetTimeScale(1f);

        StopAllCoroutines();
        EnableKnight();

        if (a_IsPowerCanceled && m_Cam)
            m_Cam.StopCamShake();
    }
}
