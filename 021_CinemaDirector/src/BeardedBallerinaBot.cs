/*
 * Moves a pooled bot effect around the arena. Spin waits m_SpinFxDelay, fires OnSpinFxReady, then
 * for m_SpinDuration steps on fixed update, facing m_Enemy and advancing until within
 * m_AttackRadius of it, and turning in m_RotationSpeed degree steps when the next step would leave
 * the arena. Whenever the target is missing or untargetable, it raises OnResetTarget so the owner
 * can call SetTarget. GoOut ends the spin and fires the Out trigger. OnExitPool clears the target
 * and fetches the Animator that GoOut and OnEnterPool use.
 */
using BelmeZa;
using System;
using System.Collections;
using UnityEngine;

///--------------------------------------------------------------------------------------
/// !! HIGHLY COUPLED WITH BeardedBallerinaPower !!
/// 
/// Control of the spin visual and behavior of the bot
///--------------------------------------------------------------------------------------
public class BeardedBallerinaBot : UnityBehaviour, IPoolableObject
{
    private const string OUT_TRIGGER_ID = "Out";
    private const string SPIN_COROUTINE_ID = "SpinCoroutine";
    private const float PROJECTION_DISTANCE = 2f;
    private const float REVOLUTION = 360f;

    public Action OnSpinFxReady;
    public Action OnResetTarget;
    public FXReference m_FXReference = null;
    
    private CharacterController m_Enemy = null;
    private Animator m_Animator = null;
    private float m_SpinFxDelay;
    private float m_SpinDuration;
    private float m_PositionSpeed;
    private float m_RotationSpeed;
    private float m_AttackRadius;

    /// <summary>
    /// The settings are stored in fields because the coroutine is started by name and takes no
    /// arguments.
    /// </summary>
    public void Spin(float a_SpinFxDelay, float a_SpinDuration, float a_PositionSpeed, float a_RotationSpeed, float a_AttackRadius)
    {
        m_SpinFxDelay = a_SpinFxDelay;
        m_SpinDuration = a_SpinDuration;
        m_PositionSpeed = a_PositionSpeed;
        m_RotationSpeed = a_RotationSpeed;
        m_AttackRadius = a_AttackRadius;

        //Also prevents parallels processes creation
        StopCoroutine(SPIN_COROUTINE_ID);
        StartCoroutine(SPIN_COROUTINE_ID);
    }

    public void SetTarget(CharacterController a_Enemy)
    {
        m_Enemy = a_Enemy;
    }

    private IEnumerator SpinCoroutine()
    {
        // The delay counts scaled frame time, while the spin phase below counts fixedDeltaTime
        // once per fixed step.
        float time = m_SpinFxDelay;

        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        
        if (OnSpinFxReady != null)
        {
            OnSpinFxReady();
        }

        var waitFixedFPS = new WaitForFixedUpdate();
        Vector3 projection = Vector3.zero;

        time = m_SpinDuration;
        while (time > 0)
        {
            time -= Time.fixedDeltaTime;

            //Look at
            float distance = float.MaxValue;

            if (m_Enemy != null && m_Enemy.IsTargetable())
            {
                distance = Vector3.Distance(transform.position, m_Enemy.Position);
                transform.LookAt(m_Enemy.transform);
                // Keeping only the yaw makes the bot turn flat toward targets higher or lower than
                // it.
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0); //X and Z rotation reset
            }

            if (m_Enemy == null || !m_Enemy.IsTargetable())
            {
                transform.LookAt(null);
                if (OnResetTarget != null)
                {
                    // This is raised on every fixed step that lacks a valid target, until the
                    // owner assigns one.
                    OnResetTarget();
                }
            }

            //Move only if further than min range
            if (distance > m_AttackRadius)
            {
                //Detect obstacle
                projection = transform.position + (transform.forward * (m_PositionSpeed * Time.fixedDeltaTime));
                if (!CombatManager.Instance.IsPositionInsideArena(projection))
                {
                    // Counts turn attempts of m_RotationSpeed degrees each; the search gives up
                    // after more than 360 of them, and the bot only moves again on a later step.
                    float rotationLoop = 0;

                    //seek for a good way to move on
                    do
                    {
                        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y + m_RotationSpeed, 0);
                        projection = transform.position + (transform.forward * (m_PositionSpeed * Time.fixedDeltaTime));
                        rotationLoop++;

                        if (rotationLoop > REVOLUTION)
                        {
                            //If the rotationLoop > 360 degrees, it means every direction are wrong and it will easier to wait for the spin end
                            break;
                        }
                    }
                    while (!CombatManager.Instance.IsPositionInsideArena(projection));
                }
                else
                {
                    //Move
                    transform.position = projection;
                }
            }

            yield return waitFixedFPS;
        }
    }

    public void GoOut()
    {
        // Rotation is reset before the out animation is triggered.
        transform.eulerAngles = Vector3.zero;

        StopCoroutine(SPIN_COROUTINE_ID);
        
        m_Animator.SetTrigger(OUT_TRIGGER_ID);
    }

    #region IPoolableObject
    public void OnEnterPool()
    {
        StopCoroutine(SPIN_COROUTINE_ID);
        // Clears any pending Out trigger before the object is reused.
        m_Animator.ResetTrigger(OUT_TRIGGER_ID);
    }

    public void OnExitPool()
    {
        m_Enemy = null;
        // The Animator sits on the first specific child of m_FXReference and is looked up each
        // time the bot leaves the pool.
        m_Animator = m_FXReference.GetSpecificChild(0).GetComponent<Animator>();
    }
    #endregion
}
