/*
 * Moves a pooled sword FX in a widening orbit around a centre transform. OnExitPool must run
 * before Init, because it looks up the Animator that RevolutionLoop drives. Init stores the orbit
 * settings and restarts RevolutionLoop. The loop turns collision on, raises OnMovingBegin and then
 * circles the centre for the set duration. After that it raises OnMovingEnd and switches the
 * animator to its ground state. OnEnterPool stops the loop and turns collision off.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System;

public class SwordOutcomeSword : UnityBehaviour, IPoolableObject
{
    #region public attributes
    public Action OnMovingBegin = null;
    public Action OnMovingEnd = null;

    public int m_AnimatorId;

    public string m_OutToSpinLinkage = "Out_To_Spin";
    public string m_SpinToGroundLinkage = "Spin_To_Ground";

    public CollisionSampler m_CollisionSampler = null;
    public SphereCollider m_CollisionCollider = null;

    public FXReference m_FxReference = null;
    #endregion

    #region private attributes
    private Coroutine m_RevolutionLoop = null;

    private Transform m_Center = null;
    private Animator m_Animator = null;

    private float m_Duration;
    private float m_RotationSpeed;
    private float m_DistanceDuration;
    private float m_MaxDistance;
    private float m_StartingAngle;
    #endregion

    public void Init(float a_Duration, float a_RotationSpeed, float a_DistanceDuration, float a_MaxDistance, float a_StartingAngle, Transform a_Center)
    {
        this.m_Duration = a_Duration;
        this.m_RotationSpeed = a_RotationSpeed;
        this.m_DistanceDuration = a_DistanceDuration;
        this.m_MaxDistance = a_MaxDistance;
        this.m_Center = a_Center;
        this.m_StartingAngle = a_StartingAngle;

        // Stops any earlier loop so two coroutines never move the same sword.
        if (m_RevolutionLoop != null)
        {
            StopCoroutine(m_RevolutionLoop);
            m_RevolutionLoop = null;
        }

        m_RevolutionLoop = StartCoroutine("RevolutionLoop");
    }

    #region spawn circle
    IEnumerator RevolutionLoop()
    {
        EnableCollision(true);
        m_Animator.SetBool(m_OutToSpinLinkage, true);
        m_Animator.SetBool(m_SpinToGroundLinkage, false);

        // This is so that anim has been started before we make calculations 
        yield return new WaitForEndOfFrame();

        // Keeps the current height, because only x and z are recomputed.
        Vector3 lNewPos = transform.position;
        float lTime = 0f;
        float lCurrentAngle = m_StartingAngle;
        float lCurrentDistance = 0f;

        if (OnMovingBegin != null)
        {
            OnMovingBegin();
        }

        while (lTime < m_Duration)
        {
            lTime += Time.deltaTime;
            lCurrentAngle += m_RotationSpeed * Time.deltaTime;
            // Mathf.Lerp clamps its fraction. With a 1.3 s move-away time and a maximum of 5, the
            // distance is 2.5 at 0.65 s and stays at 5 from 1.3 s on. At 180°/s the angle grows
            // 117° over those first 0.65 s.
            lCurrentDistance = Mathf.Lerp(0, m_MaxDistance, lTime / m_DistanceDuration);

            // The centre is read every frame, so the orbit follows a moving caster.
            lNewPos.x = Mathf.Cos(lCurrentAngle % 360 * Mathf.Deg2Rad) * lCurrentDistance + m_Center.position.x;
            lNewPos.z = Mathf.Sin(lCurrentAngle % 360 * Mathf.Deg2Rad) * lCurrentDistance + m_Center.position.z;

            transform.position = lNewPos;
            yield return null;
        }

        // Raised only if the loop runs to the end; stopping it through OnEnterPool or a new Init
        // skips this callback.
        if (OnMovingEnd != null)
        {
            OnMovingEnd();
        }

        // Collision stays enabled after the orbit ends, until OnEnterPool.
        m_Animator.SetBool(m_OutToSpinLinkage, false);
        m_Animator.SetBool(m_SpinToGroundLinkage, true);
    }
    #endregion

    private void EnableCollision(bool a_IsEnabled)
    {
        // The sampler and the collider are always toggled together.
        m_CollisionSampler.enabled = a_IsEnabled;
        m_CollisionCollider.enabled = a_IsEnabled;
    }

    #region IPoolableObject
    public void OnExitPool()
    {
        EnableCollision(false);

        // WARNING: This cannot be done in Awake since the FX must have been properly placed in the prefab (Inside the root)
        m_Animator = m_FxReference.GetSpecificChild(0).GetComponent<Animator>();
        m_Animator.SetBool(m_OutToSpinLinkage, false);
        m_Animator.SetBool(m_SpinToGroundLinkage, false);
    }

    public void OnEnterPool()
    {
        if (m_RevolutionLoop != null)
        {
            StopCoroutine(m_RevolutionLoop);
            m_RevolutionLoop = null;
        }

        EnableCollision(false);
        m_Animator.SetBool(m_OutToSpinLinkage, false);
        m_Animator.SetBool(m_SpinToGroundLinkage, false);
    }

    #endregion
}
