/*
 * Moves a pooled projectile straight down to height 0 along an animation curve and announces the
 * landing through OnGrounded. Init sets the fall time and Drop restarts the fall coroutine by
 * name. Both pool hooks stop that coroutine, so a reused projectile does not keep falling.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class DiscoFrenzyProjectile : UnityBehaviour, IPoolableObject {
    private const string DO_DROP = "DoDrop";
   
    public AnimationCurve m_DroppingCurve;

    private float m_DroppingTime;

    public void Init(float a_DroppingTime) {
        m_DroppingTime = a_DroppingTime;
    }

    public void Drop() {
        StopCoroutine(DO_DROP);
        StartCoroutine(DO_DROP);
    }

    public event System.Action<DiscoFrenzyProjectile> OnGrounded;

    private IEnumerator DoDrop()
    {
        float elapsedRatio = 0.0f;
        float startingTime = Time.time;
        Vector3 startingPosition = transform.position;
        Vector3 endingPosition = transform.position;
        endingPosition.y = 0.0f;

        while (true)
        {
			// Based on Time.time: with a 0.5 second fall, after 0.25 seconds the ratio is 0.5 and
			// the curve decides how far down the projectile is.
			elapsedRatio = (Time.time - startingTime) / m_DroppingTime;
            transform.position = Vector3.Lerp(startingPosition, endingPosition, m_DroppingCurve.Evaluate(elapsedRatio));
            // The check comes after the move, so the last frame is placed at the curve's value
            // past 1 before the snap below.
            if (elapsedRatio >= 1.0f)
            {
                break;
            }
            yield return 0;
        }
        transform.position = endingPosition;
       
        if (OnGrounded != null) {
            OnGrounded(this);
        }
    }

    public void OnExitPool()
    {
        StopCoroutine(DO_DROP);
    }

    public void OnEnterPool()
    {
        StopCoroutine(DO_DROP);
    }
}
