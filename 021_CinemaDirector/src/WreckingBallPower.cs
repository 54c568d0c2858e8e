/*
 * Runs a timed power that spawns the wrecking-ball effect at the caster and swings it repeatedly.
 * Cast passes UnleashPower to the caster as a callback, and UnleashPower builds the shared HitData
 * and starts the effect. The effect subscribes to the ball's completion and collision events. A
 * Cooldown coroutine waits and then starts a swing, and the swing's completion restarts Cooldown,
 * so swings alternate with pauses until too little activation time remains. ManagePowerDone
 * removes the handlers and stops the pending cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BelmeZa;

public class WreckingBallPower : Power
{
    private WreckingBallData m_TypedPowerData;
    private HitData m_HitData;
    /// <summary>
    /// Enemies hit during the current swing; the list is cleared before each new swing, so each
    /// enemy takes at most one hit per swing.
    /// </summary>
    private List<CharacterController> m_AlreadyHitEnemies;

    private PlayingFX m_ActivateFx;
    private WreckingBall m_WreckingBall;

    private PlayingFX m_BurstFX;

    private Coroutine m_Cooldown;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as WreckingBallData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_AlreadyHitEnemies = new List<CharacterController>();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        CreateHitData();
        CreateActivateFx();
    }

    private void CreateHitData()
    {
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_DamagePercent,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitFX = m_TypedPowerData.m_ImpactFx,
            FxPoolName = "Power",
            HitSoundName = m_TypedPowerData.m_HitSfx,
        };
    }

    private void CreateActivateFx()
    {
        m_ActivateFx = PlayPowerFX(m_TypedPowerData.m_ActivateFx, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        // This burst marks the appearance, tinted with the appear colors; PlayDisappearingBurst
        // plays a second one with the disappear colors once the power's duration has passed.
        m_BurstFX = PlayPowerFX(m_TypedPowerData.m_BurstFx, m_ActivateFx.transform.position, Vector3.zero, m_TypedPowerData.m_BurstFxDuration, -1);
        m_BurstFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_AppearColors);

        m_WreckingBall = m_ActivateFx.GetComponentInChildren<WreckingBall>();
        m_WreckingBall.SetData(m_TypedPowerData.m_WaitActivateFx, m_TypedPowerData.m_ActivateFxRotateDuration);
        m_WreckingBall.OnRotateCompleted += OnRotateCompleted;

        m_WreckingBall.m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        if (m_Cooldown != null)
        {
            StopCoroutine(m_Cooldown);
            m_Cooldown = null;
        }

        m_Cooldown = StartCoroutine("Cooldown");

        StartCoroutine("PlayDisappearingBurst");
    }

    private IEnumerator Cooldown()
    {
        float time = 0;

        while (time < m_TypedPowerData.m_AttackCooldown)
        {
            time += Time.deltaTime;

            yield return null;
        }

        // A swing starts only if it can finish before the power ends: with the defaults,
        // RemainingTime must exceed 2.0 seconds once the 2-second wait is over.
        if (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_WreckingBall.CompleteRotateDuration)
        {
            m_AlreadyHitEnemies.Clear();

            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_SwingSfx);

            m_WreckingBall.Rotate();
        }
    }

    private IEnumerator PlayDisappearingBurst()
    {
        yield return new WaitForSeconds(GetDuration());

        m_BurstFX = PlayPowerFX(m_TypedPowerData.m_BurstFx, m_ActivateFx.transform.position, Vector3.zero, m_TypedPowerData.m_BurstFxDuration, -1);
        m_BurstFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_DisappearColors);
    }

    #region Callbacks

    private void OnRotateCompleted()
    {
        m_Cooldown = StartCoroutine("Cooldown");
    }

    private void OnCollisionStart(GameObject a_Enemy)
    {
        EnemyController enemy = a_Enemy.GetComponent<EnemyController>();

        // Non-enemy contacts and enemies already hit this swing are ignored.
        if (enemy == null || m_AlreadyHitEnemies.Contains(enemy))
            return;

        // The vector points from the enemy toward the ball and is flattened, so negating it pushes
        // the enemy horizontally away from the ball.
        Vector3 kickDirection = m_WreckingBall.transform.position - a_Enemy.transform.position;
        kickDirection.y = 0;

        enemy.KnockBack(kickDirection * -1, m_TypedPowerData.m_KnockBackForce);
        enemy.ReceiveHit(m_HitData);

        m_AlreadyHitEnemies.Add(enemy);
    }

    #endregion Callbacks

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_AlreadyHitEnemies != null)
        {
            m_AlreadyHitEnemies.Clear();
            m_AlreadyHitEnemies = null;
        }

        if (m_Cooldown != null)
        {
            StopCoroutine(m_Cooldown);
            m_Cooldown = null;
        }

        // Removing both handlers keeps later swings or collisions of the ball from reaching this
        // power after it has finished.
        if (m_WreckingBall != null)
        {
            m_WreckingBall.OnRotateCompleted -= OnRotateCompleted;
            m_WreckingBall.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_WreckingBall = null;
        }
    }
}
