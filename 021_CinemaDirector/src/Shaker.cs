/*
 * Shakes the object's world position around where it stood when shaking began. Magnitude is
 * interpolated from a start value to an end value and faded out over the last quarter of the
 * duration. Enabling the object can start a preset shake, and disabling it mid-shake puts the
 * object back.
 */
using UnityEngine;
using System.Collections;

public class Shaker : MonoBehaviour 
{
    public bool shakeOnStart = false;
    public float durationInSecondsOnStart = 3.0f;
    public float startMagnitudeOnStart = 2.0f;
    public float endMagnitudeOnStart = 0.1f;

    public bool shakeX = true;
    public bool shakeY = true;
    public bool shakeZ = false;

    private float m_DurationInSeconds;
    private float m_StartMagnitude;
    private float m_EndMagnitude;
    /// <summary>
    /// Prevents a second Shake coroutine from starting; StartShakeAnimation during a shake only
    /// changes the parameters the running loop reads each frame.
    /// </summary>
    private bool mIsShaking;
    private Vector3 m_OriginalPos;


    private void OnDisable()
    {
        if (mIsShaking)
        {
            transform.position = m_OriginalPos;
            mIsShaking = false;
        }
    }

    private void OnEnable()
    {
        if (shakeOnStart)
        {
            StartShakeAnimation(startMagnitudeOnStart, endMagnitudeOnStart, durationInSecondsOnStart);
        }
    }

    IEnumerator Shake ()
    {
        float elapsed = 0.0f;
     
        Vector3 originalPos = transform.position;
        m_OriginalPos = originalPos;
        mIsShaking = true;

        while (elapsed < m_DurationInSeconds)
        {
            elapsed += Time.deltaTime;

            // Example: with start 2 and end 0.1, at 87.5% complete the magnitude lerps to about
            // 0.34 and the damper is 0.5, so offsets stay within about ±0.17.
            float percentComplete = elapsed / m_DurationInSeconds;

            // Reduce the shake from full power to 0 over the last quarter
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float magnitude = Mathf.Lerp(m_StartMagnitude, m_EndMagnitude, percentComplete);

            // Random offsets in [-1, 1]
            float x = UnityEngine.Random.value * 2.0f -1.0f;
            float y = UnityEngine.Random.value * 2.0f -1.0f;
            float z = UnityEngine.Random.value * 2.0f -1.0f;

            x *= magnitude * damper;
            y *= magnitude * damper;
            z *= magnitude * damper;

            transform.position = new Vector3(shakeX?originalPos.x + x : originalPos.x, shakeY?originalPos.y + y:originalPos.y, shakeZ?originalPos.z + z:originalPos.z);

            yield return null;
        }

        // Snaps back exactly to the start position; a zero duration skips the loop and ends here
        // at once.
        transform.position = originalPos;
        mIsShaking = false;
    }

    public void StartShakeAnimation(float aStartMagnitude, float aEndMagnitude, float aDurationInSeconds)
    {
        m_DurationInSeconds = aDurationInSeconds;
        m_StartMagnitude = aStartMagnitude;
        m_EndMagnitude = aEndMagnitude;

        if(!mIsShaking)
            StartCoroutine(Shake());
    }
}
