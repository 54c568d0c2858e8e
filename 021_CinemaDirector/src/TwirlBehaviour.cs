/*
 * Spins a stunned character in the air. OnEnter reads a target rotation, a duration and a
 * revolution count, turns off physics and the collider, lifts the character to mid height and
 * starts DoTwirl. DoTwirl splits the duration into equal revolutions, each interpolating from the
 * starting rotation to the target. It ends the behavior when the total time runs out, which
 * restores rotation, physics and the collider.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class TwirlBehaviour : CrowdControledBehaviour
{
    private const string DO_TWIRL_ID = "DoTwirl";
    private const string IS_RUNNING_ID = "IsRunning";
    private const int ROTATION_INDEX = 0;
    private const int DURATION_INDEX = 1;
    private const int REVOLTION_INDEX = 2;

    private Vector3 m_EulerAngles;
    private float m_Duration;
    private int m_RevolutionCount;

    public override void OnEnter(object[] aParams)
    {
        m_DefaultIcon = EFX.STUNNED_FX;

        base.OnEnter(aParams);
        m_EulerAngles = (Vector3)aParams[ROTATION_INDEX];
        m_Duration = (float)aParams[DURATION_INDEX];
        m_RevolutionCount = (int)aParams[REVOLTION_INDEX];
        m_Character.DisablePhysics(true, true, true);
        m_Character.Collider.enabled = false;
        m_Character.GetAnimator().SetBool(IS_RUNNING_ID, false);
        m_Character.GoIdle();
        SetAtMidHeight();

        StopCoroutine(DO_TWIRL_ID);
        StartCoroutine(DO_TWIRL_ID);
    }

    private void SetAtMidHeight()
    {
        // The first collider type found decides the lift: half a capsule's height, a sphere's
        // radius or half a box's height. With none of these colliders, the character stays where
        // it is.
        Vector3 position = transform.position;

        CapsuleCollider capsuleCollider = m_Character.GetComponent<CapsuleCollider>();
        if (capsuleCollider != null)
        {
            position.y += capsuleCollider.height * 0.5f;
            transform.position = position;
            return;
        }

        SphereCollider sphereCollider = m_Character.GetComponent<SphereCollider>();
        if (sphereCollider != null)
        {
            position.y += sphereCollider.radius;
            transform.position = position;
            return;
        }

        BoxCollider boxCollider = m_Character.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            position.y += boxCollider.size.y * 0.5f;
            transform.position = position;
            return;
        }
    }

    IEnumerator DoTwirl()
    {
        // For example, 2 s and 4 revolutions give 0.5 s per revolution.
        float revolutionDuration = m_Duration / m_RevolutionCount;

        Quaternion newRotation;
        newRotation = new Quaternion();

        Vector3 lastEulerAngles = transform.localRotation.eulerAngles;
        float totalTime = m_Duration;
        float time = 0f;
        float ratio = 0f;
        
        while (totalTime > 0f)
        {
            float dt = Time.deltaTime;
            totalTime -= dt;
            time += dt;
            ratio = time / revolutionDuration;
            // At the end of a revolution the time restarts, so the next frame interpolates from
            // the starting rotation again; e.g. from (0,0,0) to (0,360,0), each revolution is one
            // full turn.
            if (ratio >= 1f)
            {
                time = 0f;
                ratio = 1f;
            }

            newRotation.eulerAngles = Vector3.Lerp(lastEulerAngles, m_EulerAngles, ratio);
            transform.localRotation = newRotation;

            yield return null;
        }
        OnBehaviorDone();
    }

    public override void OnUpdate()
    {

    }

    protected override void OnBehaviorDone()
    {
        base.OnBehaviorDone();
        StopCoroutine(DO_TWIRL_ID);
        if (m_Character != null)
        {
            // The rotation is reset to identity, not to what it was before the twirl.
            m_Character.transform.localRotation = Quaternion.identity;
            m_Character.EnablePhysics();
            m_Character.Collider.enabled = true;
        }
    }
}
