/*
 * Pooled glue puddle. Init sets the start lifetime of its first three child particle systems to
 * the time given, and Stop shortens that lifetime to a fade time and rewinds the systems.
 * OnEnterPool drops the cached systems, so Stop does nothing on a pooled puddle until the next
 * Init.
 */
using UnityEngine;
using BelmeZa;


public class LivingGlueAOE : UnityBehaviour, IPoolableObject {
    public FXReference m_FxReference = null;
    private ParticleSystem[] m_ParticleSystemArray = null;

    public void Init(float a_StartLifetime) {
        m_ParticleSystemArray = new ParticleSystem[] {
            m_FxReference.GetSpecificChild(0).GetComponent<ParticleSystem>(),
            m_FxReference.GetSpecificChild(1).GetComponent<ParticleSystem>(),
            m_FxReference.GetSpecificChild(2).GetComponent<ParticleSystem>(),
        };
        for (int i = 0; i < m_ParticleSystemArray.Length; i++) {
            // MainModule is a struct, but writes through this local copy still reach the particle
            // system.
            ParticleSystem.MainModule main = m_ParticleSystemArray[i].main;
            main.startLifetime = a_StartLifetime;
        }
    }

    public void Stop(float a_Fading) {
        if (m_ParticleSystemArray != null) {
            for (int i = 0; i < m_ParticleSystemArray.Length; i++) {
                ParticleSystem.MainModule main = m_ParticleSystemArray[i].main;
                main.startLifetime = a_Fading;
                m_ParticleSystemArray[i].time = 0;
            }
        }
    }

    public void OnExitPool() { }
    public void OnEnterPool() {
        m_ParticleSystemArray = null;
    }
}
