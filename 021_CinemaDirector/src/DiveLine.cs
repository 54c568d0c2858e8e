/*
 * Shows a warning visual and fades its material's _TintColor alpha up from 0. Kill stops the fade
 * and returns the object to its pool through its PlayingFX component, if it has one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class DiveLine : MonoBehaviour 
{
    public GameObject m_WarningVisual;

    float m_WarningOpacity = 0.0f;
	
    public void StartWarning()
    {
        m_WarningVisual.SetActive(true);
        StartCoroutine(WarningRoutine());
    }

    public void Kill()
    {
        StopAllCoroutines();
        PlayingFX myFx = GetComponent<PlayingFX>();
        if (myFx != null)
        {
            myFx.AddToPool();
        }
    }

    /// <summary>
    /// Alpha rises by 2 per second, so the fade takes about half a second, and the loop ends once
    /// the value reaches or passes 1.
    /// </summary>
    IEnumerator WarningRoutine()
    {
        m_WarningOpacity = 0f;
        while (m_WarningOpacity < 1.0f)
        {
            m_WarningOpacity += 2.0f * Time.deltaTime;
            Color tTint = m_WarningVisual.GetComponent<Renderer>().material.GetColor("_TintColor");
            tTint.a = m_WarningOpacity;
            m_WarningVisual.GetComponent<Renderer>().material.SetColor("_TintColor", tTint);
            yield return null;
        }
    }
}
