/*
 * Casts a quake ball. UnleashPower spawns the ball FX above the combat zone centre, or above the
 * caster when no zone exists, subscribes to its life-completed event, initialises it and launches
 * it at its spawn height. When the ball has spent its hits, its handler freezes the ball and asks
 * PowerActivationManager to end the power. ManagePowerDone re-enables the ball's trail renderer
 * and drops the reference.
 */
using UnityEngine;
using BelmeZa;

public class QuakeBallPower : Power
{
    private QuakeBallData mTypedPowerData                     = null;
    private QuakeBallBall m_Ball = null;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as QuakeBallData;
        base.mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    override
    public void UnleashPower()
    {
        base.UnleashPower();
        CreateBall();
    }

    private void CreateBall()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_FallSfxLinkage);

        // The ball lives for the power duration plus the particle fade time.
        m_Ball = PlayPowerFX(mTypedPowerData.m_QuakeBallFX, GetScreenCenterPos(), Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration()).GetComponent<QuakeBallBall>();
        Collider col = m_Ball.GetComponentInChildren<Collider>();
        col.enabled = true;
        MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(col, mCaster.transform.position + mCaster.transform.forward, 0.0f);
        m_Ball.OnLifeCompleted += OnBallLifeCompleted;
        m_Ball.Init(mTypedPowerData,base.mCaster);
        // True keeps the spawn height instead of snapping to 0.5.
        m_Ball.StartMoving(true);
    }

    /// <summary>
    /// Uses the current combat zone centre, or the caster's position without one, sets y to
    /// m_StartingHeight (default 20), then clamps the point into the arena.
    /// </summary>
    protected Vector3 GetScreenCenterPos()
    {
        Vector3 screenCenter;

        if(null == MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone())
        {
            screenCenter = mCaster.transform.position;
        }
        else
        {
            screenCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        }
 
        screenCenter.y = mTypedPowerData.m_StartingHeight;

        screenCenter = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(base.GetComponent<Collider>(), screenCenter, 0.0f);

        return screenCenter;
    }

    private void OnBallLifeCompleted()
    {
        // Unsubscribes first, because the ball fires the event on every later enemy hit too.
        m_Ball.OnLifeCompleted -= OnBallLifeCompleted;
        m_Ball.IsCollisionCollider(false);
        m_Ball.m_Rigidbody.Sleep();

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    override
    protected void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (null != m_Ball)
        {
            // The inactive-inclusive search finds the trail renderer even when its object is
            // disabled.
            m_Ball.GetComponentInChildren<TrailRenderer>(true).enabled = true;

            m_Ball.OnLifeCompleted -= OnBallLifeCompleted;
            m_Ball = null;
        }
    }
}
