/*
 * Fades the alpha of one full-screen image toward a target over a given time, keeping its color
 * channels, and raises OnFadeDone when a fade finishes.
 */
using UnityEngine;

using BelmeZa;
using System.Collections;
using System;

public class ScreenFader : UIScreen
{
    public event Action OnFadeDone;

    public ImageIgloo m_Fader;
    
    private void Start()
    {
              
    }

    private void Update()
    {
    
    }

    public void SetColor(Color aColor)
    {
        m_Fader.color = aColor;
    }

    public void FadeScreen(float aFadeStrength = 0.85f, float aFadeDuration = 1f)
    {
        object[] aParams = {aFadeStrength, aFadeDuration};
        // Starting the coroutine by name lets the string-based StopCoroutine cancel a running
        // fade. A new call then restarts from the current alpha, and the cancelled fade never
        // raises OnFadeDone.
        StopCoroutine("UpdateFade");
        StartCoroutine("UpdateFade", aParams);
    }

    private System.Collections.IEnumerator UpdateFade(object[] aParams)
    {

        float targetAlpha = (float)aParams[0];
        float fadeDuration = (float)aParams[1];
        float fadeDurationDone = 0;
        float initialAlpha = m_Fader.color.a;

        while (fadeDurationDone < fadeDuration)
        {
            fadeDurationDone += Time.deltaTime;
            // Example: fading from alpha 0 to 0.85 over 1 s gives 0.425 after 0.5 s. The last
            // frame overshoots the duration, but Lerp clamps the value to the target.
            m_Fader.color = new Color(m_Fader.color.r, m_Fader.color.g, m_Fader.color.b, Mathf.Lerp(initialAlpha, targetAlpha, fadeDurationDone / fadeDuration));
            yield return null;
        }

        if (OnFadeDone != null)
            OnFadeDone();
    }
}
