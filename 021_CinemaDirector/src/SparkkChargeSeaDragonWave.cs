/*
 * Moves a wave forward each frame while turning it toward a target point, and hits the controlled
 * knight when the collision sampler touches it. Init resets the hit timer and starts a coroutine
 * that adds frame time to it. CheckKnightCollision allows a hit only after that timer passes the
 * hit frequency. EndWave clears the animator flag, and OnWaveSpawnOutEnd calls the callback given
 * to Init.
 */
using UnityEngine;
using System.Collections;

public class SparkkChargeSeaDragonWave : MonoBehaviour
{
    #region Members
    public Animator m_Animator;
    public Collider m_WaveCollider;
    public CollisionSampler m_CollisionSampler;

    private HitData m_WaveHitData;

    private SparkkChargeSeaDragonWaveData m_Data;

    private Coroutine m_WaveHitTimerCoroutine;

    private float m_WaveHitTimer;

    private System.Action m_AnimationEndCallback;
    #endregion

    private const float MINIMUM_DISTANCE = 0.5f;

    private const string WAVE_ANIMFLAG = "WaveActive";

    #region Public Methods
    public void Init(SparkkChargeSeaDragonWaveData aData, HitData aHitData, System.Action aAnimationEndCallback = null)
    {
        m_Data = aData;
        m_WaveHitData = aHitData;
        m_AnimationEndCallback = aAnimationEndCallback;

        m_Animator.SetBool(WAVE_ANIMFLAG, true);
        // Starting at the full frequency means the first increment already exceeds it, so a hit is
        // allowed almost at once.
        m_WaveHitTimer = m_Data.m_WaveHitFrequency;

        if (m_WaveHitTimerCoroutine != null)
        {
            StopCoroutine(m_WaveHitTimerCoroutine);
        }

        m_WaveHitTimerCoroutine = StartCoroutine(WaveHitTimer());
    }

    public bool MoveWave(Vector3 aPosition)
    {
        MoveStep();

        UpdateRotation(aPosition, m_Data.m_RotationSpeed);

        // True once the target lies inside the wave collider's bounding box, which tells the
        // caller that trail point was reached.
        return m_WaveCollider.bounds.Contains(aPosition);
    }

    private void UpdateRotation(Vector3 Destination, float aSpeed)
    {
        Quaternion sTargetRotation = Quaternion.LookRotation(Destination - transform.position);
        // Turns at most speed × frame time degrees per frame: with the default 100 and a 0.02 s
        // frame, that is 2 degrees.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, sTargetRotation, aSpeed * Time.deltaTime);
    }

    public bool CheckKnightCollision()
    {
        if (m_WaveHitTimer > m_Data.m_WaveHitFrequency && m_CollisionSampler.IsCollidingWith(CombatManager.Instance.GetControlledKnight().gameObject))
        {
            CombatManager.Instance.GetControlledKnight().ReceiveHit(m_WaveHitData);
            // Resetting to zero means the next hit needs a full frequency interval to pass first.
            m_WaveHitTimer = 0f;
            return true;
        }
        return false;
    }

    public void OnWaveSpawnOutEnd()
    {
        if (m_AnimationEndCallback != null)
        {
            m_AnimationEndCallback();
        }
    }

    private IEnumerator WaveHitTimer()
    {
        while (true)
        {
            m_WaveHitTimer += Time.deltaTime;

            yield return null;
        }
    }

    public void EndWave()
    {
        m_Animator.SetBool(WAVE_ANIMFLAG, false);

        if (m_WaveHitTimerCoroutine != null)
        {
            StopCoroutine(m_WaveHitTimerCoroutine);
        }
    }
    #endregion

    private void MoveStep()
    {
        // Advances speed × frame time along the facing: 5 × 0.02 = 0.1 units.
        transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward, m_Data.m_Speed * Time.deltaTime);
    }
}
