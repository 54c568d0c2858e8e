/*
 * Moves a pooled trail element in a horizontal circle around a followed transform. Init has to run
 * before StartRevolution, which turns on the trail and restarts the orbit coroutine. Decelerate
 * slows the orbit to a stop and then ends it, while StopAll halts both coroutines without touching
 * the trail.
 */
using System;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class GigglingUltraArmorElement : MonoBehaviour, IPoolableObject
{
    public const float COMPLETE_REVOLUTION = 360;
    
    private const String DO_REVOLUTION_ID = "DoRevolution";
    private const String DO_DECELERATE_ID = "DoDecelerate";
    
    public MeleeWeaponTrail m_Trail;
    private GigglingUltraArmorData mTypedPowerData;
    private Vector3 m_TempPosition;
    private Transform m_TransformToFollow;
    private float m_Angle;
    private float m_Speed;
    
    public void Init(GigglingUltraArmorData a_TypedPowerData, Transform a_TransformToFollow)
    {
        mTypedPowerData = a_TypedPowerData;
        m_TransformToFollow = a_TransformToFollow;
        m_Speed = mTypedPowerData.m_ElementRotationSpeed;
    }
    
    public void StartRevolution()
    {
        m_Trail.Emit = true;
        StopCoroutine(DO_REVOLUTION_ID);
        StartCoroutine(DO_REVOLUTION_ID);
    }
    
    public void StopRevolution()
    {
        m_Trail.Emit = false;
        StopCoroutine(DO_REVOLUTION_ID);
    }

    public void Decelerate()
    {
        StopCoroutine(DO_DECELERATE_ID);
        StartCoroutine(DO_DECELERATE_ID);
    }

    private IEnumerator DoRevolution()
    {
        while(true)
        {
            // Because the temporary vector starts as Vector3.one, y is always 1; only x and z
            // follow the transform. An angle of 0 places the element at the radius along +z, and
            // 90 places it along +x.
            m_TempPosition = Vector3.one;
            m_TempPosition.x = m_TransformToFollow.position.x + Mathf.Sin(m_Angle * Mathf.Deg2Rad) * mTypedPowerData.m_ElementVectorDistance;
            m_TempPosition.z = m_TransformToFollow.position.z + Mathf.Cos(m_Angle * Mathf.Deg2Rad) * mTypedPowerData.m_ElementVectorDistance;
            transform.position = m_TempPosition;
            
            // The step uses the frame delta. For example, 270 degrees per second over a 0.016
            // second frame adds about 4.3 degrees.
            m_Angle += m_Speed * Time.deltaTime;
            
            // Wrapping once past 360 keeps the angle within 0 to 360.
            if(m_Angle > COMPLETE_REVOLUTION)
            {
                m_Angle %= COMPLETE_REVOLUTION;
            }
            
            yield return new WaitForSeconds(mTypedPowerData.m_ElementRevolutionTick);
        }
    }

    private IEnumerator DoDecelerate()
    {
        // Speed falls linearly by the configured rotation speed each second, so from the default
        // 270 it reaches zero after about one second, and then the orbit stops.
        float tTempSpeed = m_Speed;

        while(m_Speed > 0)
        {
            tTempSpeed = tTempSpeed - Time.deltaTime * mTypedPowerData.m_ElementRotationSpeed;
            m_Speed = tTempSpeed > 0.0f ? tTempSpeed : 0.0f;
            yield return 0;
        }

        this.StopRevolution();
    }

    public void OnEnterPool()
    {}
    
    public void OnExitPool()
    {
        // Reset on leaving the pool so that a reused element starts its orbit from angle zero; its
        // speed is set again by Init.
        m_Angle = 0f;
        m_TempPosition = Vector3.one;
    }
    
    public void StopAll()
    {
        StopCoroutine(DO_REVOLUTION_ID);
        StopCoroutine(DO_DECELERATE_ID);
    }

    public float Angle
    {
        get { return m_Angle; }
    }
}
