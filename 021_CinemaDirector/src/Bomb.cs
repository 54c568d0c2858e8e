/*
 * ShowDangerZone must come first, since it stores the target that Activate's fall lands on;
 * without it the target stays Vector3.zero. Drop is the single coroutine that runs the warning,
 * the fall, the explosion and its display in order. Kill stops that sequence at any point and
 * hides or pools the bomb.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A bomb dropped on a spot: its danger zone shows on the ground, it waits aWarningDuration, falls
/// onto the spot in aFallDuration, explodes there (the callback gets the spot) and shows its
/// explosion for aExplosionDuration.
/// </summary>
public class Bomb : MonoBehaviour
{
    public GameObject m_DangerZone;
    public GameObject m_Visual;
    public GameObject m_Explosion;

    private Vector3 m_Target;

    public void ShowDangerZone(Vector3 aPosition)
    {
        m_Target = aPosition;
        if (m_DangerZone != null)
        {
            m_DangerZone.transform.position = aPosition;
            m_DangerZone.SetActive(true);
        }
    }

    public void Activate(float aWarningDuration, float aFallDuration, float aExplosionDuration, Action<Vector3> aOnExplode)
    {
        // Stops any earlier drop so that activating twice never runs two sequences or explodes
        // twice.
        StopAllCoroutines();
        StartCoroutine(Drop(aWarningDuration, aFallDuration, aExplosionDuration, aOnExplode));
    }

    private IEnumerator Drop(float aWarningDuration, float aFallDuration, float aExplosionDuration, Action<Vector3> aOnExplode)
    {
        SetActive(m_Visual, true);
        SetActive(m_Explosion, false);
        yield return new WaitForSeconds(aWarningDuration);

        Vector3 lStart = transform.position;
        float lTime = 0f;
        while (lTime < aFallDuration)
        {
            lTime += Time.deltaTime;
            // Example: with a fall of 0.5 s, the bomb is halfway at 0.25 s. Clamp01 keeps the last
            // frame from overshooting the target.
            transform.position = Vector3.Lerp(lStart, m_Target, Mathf.Clamp01(lTime / aFallDuration));
            yield return null;
        }
        // Snaps exactly onto the target. With a fall duration of zero, the loop is skipped and the
        // bomb lands here at once.
        transform.position = m_Target;

        SetActive(m_Visual, false);
        SetActive(m_DangerZone, false);
        SetActive(m_Explosion, true);
        if (aOnExplode != null)
        {
            aOnExplode(m_Target);
        }
        yield return new WaitForSeconds(aExplosionDuration);
        SetActive(m_Explosion, false);
    }

    private static void SetActive(GameObject aObject, bool aActive)
    {
        if (aObject != null)
        {
            aObject.SetActive(aActive);
        }
    }

    public void Kill()
    {
        StopAllCoroutines();
        SetActive(m_DangerZone, false);
        // A pooled bomb goes back to its pool and any other bomb is only deactivated. Stopping
        // coroutines first means the explode callback can no longer fire.
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
