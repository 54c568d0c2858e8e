/*
 * Moves one pooled sparrow effect around a tornado while it climbs. Init stores the orbit
 * settings, adds a Rigidbody and starts a coroutine. Each frame the coroutine steers the body's
 * velocity onto a circle of m_SpinRadius and adds upward motion, until the sparrow's local height
 * reaches m_HeightY and its PlayingFX is pooled. Entering the pool destroys the Rigidbody and this
 * component, so each reuse needs a fresh AddComponent and Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SparrowToSpin : AbstractSparrow
{
    Transform m_Tornado;
    float m_SpinRadius;

    private Rigidbody m_Body;
    private float m_SpinSpeed;
    private float m_AccelateRatio;
    private float m_HeightY;
    private float m_MaxRadiansDelta;
    private float m_MaxMagnitudeDelta;
    private float m_SpinVelocityInY;

    public void Init(Transform aTornado, float aRadius, float aSparrowSpinSpeed, float aFlyToHeight, float aMaxRadiansDelta, float aMaxMagnitudeDelta, float aSpinVelocityInY, float aAccelateRatio)
    {
        m_Tornado = aTornado;
        m_SpinRadius = aRadius;
        m_SpinSpeed = aSparrowSpinSpeed;
        m_HeightY = aFlyToHeight;
        m_MaxRadiansDelta = aMaxRadiansDelta;
        m_MaxMagnitudeDelta = aMaxMagnitudeDelta;
        m_SpinVelocityInY = aSpinVelocityInY;
        m_AccelateRatio = aAccelateRatio;
        m_Body = gameObject.AddComponent<Rigidbody>();

        StartCoroutine(StartToSpin());
    }

    public override void OnEnterPool()
    {
        Destroy(m_Body);
        Destroy(this);
    }

    public override void OnExitPool()
    {
    }

    IEnumerator StartToSpin()
    {
        while (true)
        {
            Vector3 tempPos = transform.position;
            tempPos.y = m_Tornado.position.y;
            
            Vector3 tornadoToBird = tempPos - m_Tornado.position;
            Vector3 rotationDir = Vector3.Cross(tornadoToBird, -Vector3.up);
            // Rotates the flat centre-to-bird vector toward its tangent by at most
            // m_MaxRadiansDelta radians and then rescales it to the orbit radius. The difference
            // becomes the horizontal step, so a bird that is off the circle is also pulled onto
            // it.
            Vector3 rotatedPosition = Vector3.RotateTowards(tornadoToBird, tornadoToBird + rotationDir, m_MaxRadiansDelta, m_MaxMagnitudeDelta);
            rotatedPosition = rotatedPosition.normalized * m_SpinRadius;
            
            Vector3 dir = rotatedPosition - tornadoToBird;
            dir.y = m_SpinVelocityInY;
            m_Body.velocity = dir * m_SpinSpeed;
            // Speed grows by m_AccelateRatio every frame and is capped at 10. Starting from 2 with
            // a ratio of 1.04, it takes about 41 frames to reach the cap.
            m_SpinSpeed = Mathf.Min(m_SpinSpeed * m_AccelateRatio, 10);

            transform.forward = rotationDir;
            // Compared in local space, so the target height is relative to any parent transform.
            if (transform.localPosition.y >= m_HeightY)
            {
                AddToPool(); 
            }   
            yield return null;
        }
    }

    void AddToPool()
    {
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
        }
    }

    bool ReachToHeight()
    {
        return transform.localPosition.y > m_HeightY;
    }

    public override void OnPowerDone()
    {
        base.OnPowerDone();
        AddToPool();
    }
}
