/*
 * Drives the spinning swords left by the TicTacToe power. Init builds damage-over-time data from
 * the power settings and subscribes to game pause and resume. ActivateSwords enables the effect
 * zone with that data and spins the swords until the spin plus fade time runs out, holding still
 * while the game is paused. Entering the pool unsubscribes, ends damage-over-time on characters
 * the zone affected, and resets the zone, the spin effect and the animation.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TicTacToeSwords : UnityBehaviour, IPoolableObject
{
    const string HIT = "Hit_SFX";
    bool m_IsGamePaused;
    float m_RotateSpeed;
        
    public EffectZone   m_EffectZone;
    public GameObject   m_SwordSpinFX;
    public Animation    m_SwordAnimation;
    private TicTacToeData m_Data;
    private DamageOverTimeData m_DoTData;
    private HitData         m_HitData;

    public void Init(TicTacToeData aData, CharacterController aCaster, GenericPowerData aGenPowerData)
    {
        m_Data = aData;
        m_IsGamePaused = false;
        m_RotateSpeed = m_Data.m_SwordRotationSpeed;
        m_HitData = new HitData(aData.m_FlatDamage, aCaster, aGenPowerData.m_PowerElement)
        {
            AttackPowerPercent = aData.m_APPercent,
            PowerColor = aGenPowerData.PowerColor,
            HitSoundName       = HIT,
            HitStrength        = m_Data.m_HitStrength
        };

        m_DoTData = new DamageOverTimeData
        {
            m_Caster         = aCaster,
            HitFrequency     = aData.m_HitFrequency,
            m_HitData        = m_HitData,
            m_PowerElement   = aGenPowerData.m_PowerElement,
            m_PowerColor     = aGenPowerData.PowerColor,
            m_StatusClass    = typeof(DamageOverTimeEffect),
            m_Duration       = aData.m_DoTDuration,
            m_StatusEffectFX = aData.m_HitFX,
            m_PoolName       = "Power"
        };
        // These handlers are removed only in OnEnterPool. Each Init adds them again, so every Init
        // should be followed by a return to the pool.
        CombatManager.Instance.GamePaused += OnGamePaused;
        CombatManager.Instance.GameResumed += OnGameResumed;
    }

    private void OnGamePaused()	
    {	
        m_IsGamePaused = true;
        m_RotateSpeed = 0;
    }	
		
    private void OnGameResumed()	
    {	
        m_IsGamePaused = false;
        m_RotateSpeed = m_Data.m_SwordRotationSpeed;
    }

    public IEnumerator ActivateSwords()
    {
        m_EffectZone.enabled = true;
        m_EffectZone.AddStatus(m_DoTData);
        m_SwordAnimation.Play();
        m_SwordSpinFX.SetActive(true);
        // The countdown advances only while unpaused, so pausing extends the spin in real time.
        float time = m_Data.m_SwordSpinningDuration + m_Data.m_WaitingTimeFadeParticules;
        float angle = 0;
        while (time > 0)
        {
            if (!m_IsGamePaused)
            {
                time -= Time.deltaTime;
                // The angle accumulates and is applied again each frame, so the spin accelerates.
                // For example, at speed 90 with 0.1 s frames, the sword turns -9 degrees on the
                // first frame and -18 on the second, for a total of -27.
                angle -= m_RotateSpeed * Time.deltaTime;
                transform.Rotate(Vector3.up, angle);
            }
            yield return null; 
        }
    }
    
    public void OnEnterPool()
    {
        CombatManager.Instance.GamePaused -= OnGamePaused;
        CombatManager.Instance.GameResumed -= OnGameResumed;
        StopCoroutine("ActivateSwords");
        // Keys are copied into a list first, so the loop does not enumerate the zone's dictionary
        // while the effects end.
        var charsAffected = new List<CharacterController>(m_EffectZone.ListCharacterAffected.Keys);
        for (int i = 0; i < charsAffected.Count; ++i)
        {
            var status = charsAffected[i].GetComponent<DamageOverTimeEffect>();
            if (status)
            {
                status.EndEffect();
            }
        }
            
        charsAffected.Clear();
        charsAffected = null;
            
        m_EffectZone.enabled = false;
        m_SwordSpinFX.SetActive(false);
        // Rewinding before stopping leaves the animation at its first frame for the next use.
        if (m_SwordAnimation.isPlaying)
        {
            m_SwordAnimation.Rewind();
            m_SwordAnimation.Stop();
        }
    }

    public void OnExitPool()
    { }
}
