/*
 * Drives a character around a twister by moving its transform directly. OnEnter makes the
 * Rigidbody kinematic with no gravity or collisions, picks a random height and spin speed, and
 * records the start radius. OnUpdate rotates the character, pulls it in and lifts it along curves
 * evaluated over the elapsed fraction of the spin. OnBehaviorDone hands the body back to physics.
 */
using System;
using UnityEngine;

public class TwisterSpinBehavior : CrowdControledBehaviour
{
    [Serializable]
    public class Params
    {
        public float m_SpinSpeedMin = 540;
        public float m_SpinSpeedMax = 720;
        public float m_ThrowHeightMin = 4;
        public float m_ThrowHeightMax = 6;
        public AnimationCurve m_SpinSpeedAcceleration;
        public AnimationCurve m_ThrowHeightAcceleration;
        public AnimationCurve m_SuckedInAcceleration;

        [HideInInspector] public Transform m_SpinCenter;
        [HideInInspector] public Func<float> GetSpinRemainingTime;

        public Params()
        {
        }

        /// <summary>
        /// Copies field by field; the curves and the delegate are shared references, not clones.
        /// </summary>
        public Params(Params aOther)
        {
            m_SpinCenter = aOther.m_SpinCenter;
            GetSpinRemainingTime = aOther.GetSpinRemainingTime;

            m_SpinSpeedMin = aOther.m_SpinSpeedMin;
            m_SpinSpeedMax = aOther.m_SpinSpeedMax;
            m_ThrowHeightMin = aOther.m_ThrowHeightMin;
            m_ThrowHeightMax = aOther.m_ThrowHeightMax;

            m_SpinSpeedAcceleration = aOther.m_SpinSpeedAcceleration;
            m_ThrowHeightAcceleration = aOther.m_ThrowHeightAcceleration;
            m_SuckedInAcceleration = aOther.m_SuckedInAcceleration;
        }
    }

    private Params m_Params;

    private Rigidbody m_Body;

    private float m_TargetHeight;
    private float m_TargetSpeed;

    private float m_Duration;
    private float m_StartDistFromCenter;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        m_Params = aParams[0] as Params;
        // The remaining time at entry becomes the full duration used for the ratio in OnUpdate.
        m_Duration = m_Params.GetSpinRemainingTime();

        m_Body = GetComponent<Rigidbody>();
        m_Body.useGravity = false;
        m_Body.isKinematic = true;
        m_Body.detectCollisions = false;

        m_TargetHeight = UnityEngine.Random.Range(m_Params.m_ThrowHeightMin, m_Params.m_ThrowHeightMax);
        m_TargetSpeed = UnityEngine.Random.Range(m_Params.m_SpinSpeedMin, m_Params.m_SpinSpeedMax);

        Vector3 vec = m_Params.m_SpinCenter.position - new Vector3(transform.position.x, m_Params.m_SpinCenter.position.y, transform.position.z);
        m_StartDistFromCenter = vec.magnitude;
    }

    public override void OnUpdate()
    {
        // This is the elapsed fraction of the spin, e.g. 3 s in total with 1.5 s left gives 0.5.
        // RotateAround takes degrees, so the speed is in degrees per second, scaled by the
        // acceleration curve.
        float ratio = (m_Duration - m_Params.GetSpinRemainingTime()) / m_Duration;

        // rotate around the twister
        transform.RotateAround(m_Params.m_SpinCenter.position, UnityEngine.Vector3.up, m_TargetSpeed * m_Params.m_SpinSpeedAcceleration.Evaluate(ratio) * Time.deltaTime);

        // After the rotation, the horizontal direction from the center is taken again. The next
        // lines place the character at the start radius times (1 - sucked-in curve), so 0 keeps
        // the radius and 1 reaches the axis, and they set an absolute world Y of target height
        // times the height curve.
        Vector3 vec = new Vector3(transform.position.x, m_Params.m_SpinCenter.position.y, transform.position.z) - m_Params.m_SpinCenter.position;
        vec.Normalize();

        // suck them into the center
        transform.position = m_Params.m_SpinCenter.position + vec * m_StartDistFromCenter * (1 - m_Params.m_SuckedInAcceleration.Evaluate(ratio));

        // bring them up and down
        transform.position = new Vector3(transform.position.x, m_TargetHeight * m_Params.m_ThrowHeightAcceleration.Evaluate(ratio), transform.position.z);
    }

    protected override void OnBehaviorDone()
    {
        if (m_Body != null)
        {
            m_Body.useGravity = true;
            m_Body.isKinematic = false;
            m_Body.detectCollisions = true;
        }

        base.OnBehaviorDone();
    }
}
