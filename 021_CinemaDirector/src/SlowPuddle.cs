/*
 * An effect zone that slows characters inside and turns off its particle emission three seconds
 * before m_Duration. It returns its effect object to the pool when the fight ends.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class SlowPuddle : EffectZone
{
    public float m_Duration = 9f;
    public float m_SpeedMultiplier = -0.75f;
    public string m_PoolGroupName;
    public List<ParticleSystem> m_Emitter;

    private float m_LifeTime;

    public override void OnEnable()
    {
        // The slow is registered before base.OnEnable subscribes to collisions. With
        // m_ClearEffectOnDisable left true, OnDisable empties the list, so each enable holds one
        // slow entry.
        ChangeMoveSpeedEffectData lSlowStatus = new ChangeMoveSpeedEffectData();
        lSlowStatus.SpeedMultiplier = this.m_SpeedMultiplier;
        lSlowStatus.m_StatusClass = typeof(ChangeMoveSpeedEffect);
        this.AddStatus(lSlowStatus);

        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += this.OnFightDone;

        m_LifeTime = 0.0f;

        for(int i = 0; i < m_Emitter.Count; ++i)
        {
            ParticleSystem.EmissionModule em = m_Emitter[i].emission;
            em.enabled = true;
        }
        base.OnEnable();
    }

    void Update()
    {
        m_LifeTime += Time.deltaTime;

        // With the default 9 s duration, emission stops after 6 s; only the particles are
        // affected, not the slow.
        if(m_LifeTime > m_Duration - 3.0f )
        {
            for (int i = 0; i < m_Emitter.Count; ++i)
            {
                ParticleSystem.EmissionModule em = m_Emitter[i].emission;
                em.enabled = false;
            }
        }
    }

    public override void OnDisable()
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;
        base.OnDisable();
    }

	void OnFightDone()
	{
		// Unsubscribing first means the pool return runs once per fight.
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;
        PlayingFX lFX = GetComponent<PlayingFX>();

        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
	}
}
