/*
 * Init starts the Spin coroutine with the data's direction flag; the coroutine advances in fixed
 * time steps and calls EffectDone itself once the second is over.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Spins the CharacterController's visual for one second with a decelerating rotation,
/// then sets it back to its original rotation.
/// </summary>
public class SpinEffect : CrowdControlEffect
{
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        SpinEffectData typedData = aData as SpinEffectData;
        StartCoroutine(Spin(typedData.m_Clockwise));
    }

    IEnumerator Spin(bool aClockwise = false)
    {
        CharacterVisualReference visualReference = m_Controller.VisualReference;
        Quaternion originalRotation = visualReference.m_VisualParent.transform.rotation;

        float timer = 0f;

        while (timer < 1f)
        {
            float percent = timer / 1f;
            // Speed falls linearly from 1440 to 0 degrees per second, so the whole spin covers
            // about 720 degrees, two full turns.
            float currentSpeed = 1440f * (1f - percent);

            // Turning about the down axis is counterclockwise seen from above in Unity; the flag
            // switches to the up axis for a clockwise turn.
            Vector3 rotationAxis = -visualReference.m_VisualParent.transform.up; 
            if(aClockwise)
            {
                rotationAxis = -rotationAxis;
            }

            visualReference.transform.Rotate(rotationAxis, currentSpeed * Time.fixedDeltaTime);
            timer += Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }

        visualReference.transform.rotation = originalRotation;
        EffectDone();
    }

    protected override void EffectDone()
    {
        StopCoroutine(Spin(false));
        base.EffectDone();
    }
}
