/*
 * Drives a full-screen damage overlay through its CanvasGroup alpha. Flash sets the alpha, Update
 * lowers it linearly every frame, and FadeOut marks the overlay so its GameObject is deactivated
 * once the alpha reaches zero.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Full-screen combat overlay: Flash shows it at an intensity that then fades out at m_FadeSpeed
/// per second, Wobble punches its scale, FadeOut fades it out and hides it.
/// </summary>
public class CombatDamageFX : UIScreen
{
    public CanvasGroup m_CanvasGroup;
    public float m_FadeSpeed = 2f;
    public float m_WobbleDuration = 0.3f;
    public float m_WobbleScale = 1.1f;

    private bool m_HideWhenFaded;

    public void Flash(float aIntensity)
    {
        // A new flash cancels a pending FadeOut, so the overlay stays active.
        m_HideWhenFaded = false;
        SetAlpha(Mathf.Clamp01(aIntensity));
    }

    public void FadeOut()
    {
        m_HideWhenFaded = true;
    }

    public void Wobble()
    {
        // Started by name, so this call can stop a running wobble and restart it from scale 1.
        StopCoroutine("WobbleRoutine");
        StartCoroutine("WobbleRoutine");
    }

    private IEnumerator WobbleRoutine()
    {
        float lTime = 0f;
        while (lTime < m_WobbleDuration)
        {
            lTime += Time.deltaTime;
            // The scale follows half a sine wave: with m_WobbleScale at 1.1, it rises to 1.1 at
            // mid duration and returns to 1.
            float lScale = 1f + (m_WobbleScale - 1f) * Mathf.Sin(Mathf.Clamp01(lTime / m_WobbleDuration) * Mathf.PI);
            transform.localScale = Vector3.one * lScale;
            yield return null;
        }
        transform.localScale = Vector3.one;
    }

    private void Update()
    {
        if (m_CanvasGroup == null)
        {
            return;
        }
        if (m_CanvasGroup.alpha > 0f)
        {
            // The fade is linear: an intensity of 1 at speed 2 is gone after 0.5 s.
            SetAlpha(Mathf.Max(0f, m_CanvasGroup.alpha - m_FadeSpeed * Time.deltaTime));
        }
        if (m_HideWhenFaded && m_CanvasGroup.alpha <= 0f)
        {
            m_HideWhenFaded = false;
            gameObject.SetActive(false);
        }
    }

    private void SetAlpha(float aAlpha)
    {
        if (m_CanvasGroup != null)
        {
            m_CanvasGroup.alpha = aAlpha;
        }
    }
}
