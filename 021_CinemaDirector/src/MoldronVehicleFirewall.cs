/*
 * Pooled damage zone that fades in on spawn and fades out when stopped. Init gives the EffectZone
 * a damage-over-time status and starts FadeIn. StopAttack clears the statuses and runs FadeOut,
 * which returns the object to its pool once fully faded, while Kill returns it at once.
 * m_CurrentVerticalFade drives "_VerticalFade" on every material.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class MoldronVehicleFirewall : MonoBehaviour, IPoolableObject
{
    public EffectZone m_EffectZone;
    public Renderer m_Renderer;

    float m_CurrentVerticalFade;

	public void Init(HitData aHitData, CharacterController aCaster)
    {
        DamageOverTimeData dotDataVisualTest = new DamageOverTimeData();
        dotDataVisualTest.HitFrequency = 0.5f;
        dotDataVisualTest.m_HitData = aHitData;
        dotDataVisualTest.m_Caster = aCaster;

        dotDataVisualTest.m_StatusClass = typeof(DamageOverTimeEffect);

        m_EffectZone.AddStatus(dotDataVisualTest);
        StartCoroutine(FadeIn());
    }

    public void StopAttack()
    {
        // Forced to full so FadeOut always takes 50 frames (1 / 0.02), even if FadeIn was cut off
        // partway. Stopping coroutines first keeps FadeIn from raising the value while FadeOut
        // lowers it.
        m_CurrentVerticalFade = 1;
        StopAllCoroutines();
        StartCoroutine(FadeOut());
        m_EffectZone.ClearAllStatuses();
    }

    public void Kill()
    {
        m_EffectZone.ClearAllStatuses();
        PlayingFX playingFx = GetComponent<PlayingFX>();
        if(playingFx != null)
        {
            playingFx.AddToPool();
            playingFx = null;
        }
    }

    IEnumerator FadeOut()
    {
        while (m_CurrentVerticalFade > 0)
        {
            m_CurrentVerticalFade -= 0.02f;
            UpdateFade();
            yield return null;
        }

        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    IEnumerator FadeIn()
    {
        while (m_CurrentVerticalFade < 1)
        {
            m_CurrentVerticalFade += 0.02f;
            UpdateFade();
            yield return null;
        }
    }

    public void OnEnterPool()
    {
        // Both pool transitions reset the fade to 0, so a reused zone starts invisible.
        m_CurrentVerticalFade = 0;
        UpdateFade();
    }
    public void OnExitPool()
    {
        m_CurrentVerticalFade = 0;
        UpdateFade();
    }

    void UpdateFade()
    {
        for(int i = 0; i< m_Renderer.materials.Length; i++)
        {
            m_Renderer.materials[i].SetFloat("_VerticalFade", m_CurrentVerticalFade);
        }
    }
}
