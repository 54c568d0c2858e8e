/*
 * One burning line runs through warning, fire and fade-out phases. StartBurning stores the damage
 * and caster, hides both visuals and starts BurningRoutine. That routine fades in the warning
 * tint, holds it, swaps to the fire trail and fades it in, starts the damage loop, waits out the
 * burn, stops the child particles and fades the fire out. LookForDamage keeps hitting knights
 * until Kill stops all coroutines or the object is deactivated. Kill also pools the line through
 * its PlayingFX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
 
public class FireLine : MonoBehaviour
{
    #region Fields
    public GameObject m_WarningVisual;
    public GameObject m_FireTrail;
    public CollisionSampler m_CollisionSampler;

    private float m_WarningDuration;   
    private float m_BurnDuration;
    private float m_WarningOpacity;
    /// <summary>
    /// The initial value of 1 is overwritten with 0 at the start of BurningRoutine.
    /// </summary>
    private float m_FireOpacity = 1;

    private int m_Damage;
    private CharacterController m_Caster;
    #endregion

    #region Methods
    public void StartBurning(float aWarningDuration, float aBurnDuration, int aDamage, CharacterController aCaster)
    {
        m_Damage = aDamage;
        m_Caster = aCaster;

        m_FireTrail.SetActive(false);
        m_WarningVisual.SetActive(false);

        m_WarningDuration = aWarningDuration;
        m_BurnDuration = aBurnDuration;

        // Started by name, and Kill's StopAllCoroutines also ends it along with LookForDamage.
        StartCoroutine("BurningRoutine");
    }


    public void Kill()
    {
        StopAllCoroutines();

        PlayingFX tFX = GetComponent<PlayingFX>();

        if(tFX != null)
        {
            tFX.AddToPool();
        }
    }

    IEnumerator BurningRoutine()
    {
        m_WarningOpacity = 0;
        m_FireOpacity = 0;
        m_WarningVisual.SetActive(true);
        while (m_WarningOpacity < 1)
        {
            // At 60 fps, each frame adds about 0.033, so the tint reaches 1 in roughly 30 frames.
            // The last step can overshoot past 1.
            m_WarningOpacity += 2f * Time.deltaTime;
            Color tTint = m_WarningVisual.GetComponent<Renderer>().material.GetColor("_TintColor");
            tTint.a = m_WarningOpacity;
            m_WarningVisual.GetComponent<Renderer>().material.SetColor("_TintColor", tTint);
            yield return null;
        }

        // The total warning time is the roughly 0.5 s fade plus aWarningDuration.
        yield return new WaitForSeconds(m_WarningDuration);
        m_WarningVisual.SetActive(false);

        m_FireTrail.SetActive(true);
        while (m_FireOpacity < 1)
        {
            m_FireOpacity += 2f * Time.deltaTime;
            m_FireTrail.GetComponent<Renderer>().material.SetFloat("_Opacity", m_FireOpacity);
            yield return null;
        }

        // Started before the burn wait, so damage begins once the fire is fully faded in.
        StartCoroutine("LookForDamage");

        yield return new WaitForSeconds(m_BurnDuration);

        ParticleSystem[] tPartList = GetComponentsInChildren<ParticleSystem>();
        for(int i = 0; i < tPartList.Length; i++)
        {
            tPartList[i].Stop();
        }

        while (m_FireOpacity > 0)
        {
            // At 1.5 per second, fading out from 1 takes about 0.67 s.
            m_FireOpacity -= 1.5f * Time.deltaTime;
            m_FireTrail.GetComponent<Renderer>().material.SetFloat("_Opacity", m_FireOpacity);
            yield return null;
        }
    }

    IEnumerator LookForDamage()
    {
        while(true)
        {
            List<GameObject> tList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
            for(int i = 0; i < tList.Count; i++)
            {
                // Ticks every 0.2 s. A 3 s burn gives about 15 hits per knight before fade-out,
                // and ticks continue during fade-out because nothing stops this loop there.
                tList[i].GetComponent<KnightController>().ReceiveHit(new HitData(m_Damage, m_Caster));
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
    #endregion
}
