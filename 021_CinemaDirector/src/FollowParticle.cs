/*
 * Flies a pooled heal particle from a start point to a target, then heals a character. Init copies
 * settings from a Param, places the object with a random yaw and starts MoveToCharacter.
 * MoveToCharacter turns toward m_Target while moving forward, then lerps onto it. Either phase
 * ends early once the particle is within fade range, and the PlayingFX is stopped at that point.
 * After the heal, WaitPoolDelay returns that FX to its pool. OnEnterPool cancels any flight and
 * heals if that has not happened yet, with m_IsHealed keeping it to one heal per Init.
 */
using UnityEngine;
using BelmeZa;

public class FollowParticle : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// The hidden fields do not show in the Inspector, so only code can set them; the rest are
    /// tuning values.
    /// </summary>
    [System.Serializable]
    public class Param
    {
        [HideInInspector]
        public Vector3 m_StartingPoint;
        [HideInInspector]
        public CharacterController m_TargetToHeal;
        [HideInInspector]
        public Transform m_Target;
        [HideInInspector]
        public HealEffectData m_HealData;
        public float m_MinYRotation = -30.0f;
        public float m_MaxYRotation = 30.0f;
        public float m_PoolDelay = 1.0f;
        public float m_MaxDistanceToFade = 1.0f;
        public float m_RotationDuration = 0.75f;
        public float m_PositionDuration = 0.5f;
        public float m_PositionSpeed = 10.0f;

        public Param()
        {
        }

        public Param(Param aOther)
        {
            m_MinYRotation = aOther.m_MinYRotation;
            m_MaxYRotation = aOther.m_MaxYRotation;
            m_PoolDelay = aOther.m_PoolDelay;
            m_MaxDistanceToFade = aOther.m_MaxDistanceToFade;
            m_RotationDuration = aOther.m_RotationDuration;
            m_PositionDuration = aOther.m_PositionDuration;
            m_PositionSpeed = aOther.m_PositionSpeed;
            m_StartingPoint = aOther.m_StartingPoint;
            m_TargetToHeal = aOther.m_TargetToHeal;
            m_Target = aOther.m_Target;
            m_HealData = aOther.m_HealData;
        }
    }

    protected CharacterController m_TargetToHeal;
    protected HealEffectData m_HealData;
    protected Transform m_Target;
    protected PlayingFX m_Fx;
    protected Vector3 m_Direction;
    protected float m_MaxDistanceToFade;
    protected float m_RotationDuration;
    protected float m_PositionDuration;
    protected float m_PositionSpeed;
    protected float m_PoolDelay;
    protected bool m_IsHealed;

    public void Init(Param a_Param, PlayingFX a_Fx)
    {
        m_HealData = a_Param.m_HealData;
        m_TargetToHeal = a_Param.m_TargetToHeal;
        m_Target = a_Param.m_Target;
        m_MaxDistanceToFade = a_Param.m_MaxDistanceToFade;
        m_RotationDuration = a_Param.m_RotationDuration;
        m_PositionDuration = a_Param.m_PositionDuration;
        m_PositionSpeed = a_Param.m_PositionSpeed;
        m_PoolDelay = a_Param.m_PoolDelay;

        transform.position = a_Param.m_StartingPoint;
        // Float Random.Range includes both ends, so with the defaults the start yaw is anywhere
        // from -30 to 30 degrees.
        transform.eulerAngles = new Vector3(0.0f, UnityEngine.Random.Range(a_Param.m_MinYRotation, a_Param.m_MaxYRotation), 0.0f);

        m_Fx = a_Fx;

        m_IsHealed = false;
        // Restarting by name keeps a reused particle to one flight; StopCoroutine(string) only
        // stops coroutines that were started by name.
        StopCoroutine("MoveToCharacter");
        StartCoroutine("MoveToCharacter");
    }

    private System.Collections.IEnumerator MoveToCharacter()
    {
        bool fxStopped = false;
        Vector3 startingForward = transform.forward;
        float time = 0.0f;

        // Phase one lerps the facing from the start direction to the live direction to the target
        // over m_RotationDuration while moving forward. With defaults at 60 fps, each step is 10 ×
        // 0.0167 ≈ 0.17 units, for about 45 frames.
        while (time < m_RotationDuration && !fxStopped)
        {
            time += Time.deltaTime;

            Vector3 rotationEndingPoint = m_Target.position - transform.position;
            rotationEndingPoint.Normalize();
            transform.forward = Vector3.Lerp(startingForward, rotationEndingPoint, time / m_RotationDuration);

            transform.position += transform.forward * m_PositionSpeed * Time.deltaTime;

            if (!fxStopped)
            {
                fxStopped = CheckForFx();
            }

            yield return null;
        }

        // Phase two lerps from where phase one ended onto the target's current position. Lerp
        // clamps t at 1, so running to the end puts the particle exactly on the target.
        Vector3 startingPos = transform.position;
        time = 0.0f;

        while (time < m_PositionDuration && !fxStopped)
        {
            time += Time.deltaTime;

            transform.position = Vector3.Lerp(startingPos, m_Target.position, time / m_PositionDuration);

            if (!fxStopped)
            {
                fxStopped = CheckForFx();
            }

            yield return null;
        }

        if (!fxStopped)
        {
            fxStopped = CheckForFx();
        }

        // The heal happens whether the flight finished or ended early in fade range.
        m_TargetToHeal.Heal(m_HealData);
        m_IsHealed = true;
        StopCoroutine("WaitPoolDelay");
        StartCoroutine("WaitPoolDelay");
    }

    /// <summary>
    /// The fxStopped guards around its calls keep the FX Stop to one call per flight.
    /// </summary>
    bool CheckForFx()
    {
        if (Vector3.Distance(transform.position, m_Target.position) <= m_MaxDistanceToFade)
        {
            m_Fx.Stop();
            return true;
        }
        return false;
    }

    /// <summary>
    /// With a delay of 1 at 60 fps this waits about 60 frames; a delay of 0 or less pools the FX at
    /// once.
    /// </summary>
    private System.Collections.IEnumerator WaitPoolDelay()
    {
        float time = m_PoolDelay;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        if (m_Fx != null)
        {
            m_Fx.AddToPool();
            m_Fx = null;
        }
    }

    #region IPoolableObject

    public void OnEnterPool()
    {
        // Stopping coroutines first keeps a pending flight or delay from using the references
        // cleared below.
        StopAllCoroutines();

        if (!m_IsHealed)
        {
            m_TargetToHeal.Heal(m_HealData);
            m_IsHealed = true;
        }

        m_TargetToHeal = null;
        m_Target = null;
        m_HealData = null;
        m_Fx = null;
    }

    public void OnExitPool()
    {
    }

    #endregion
}
