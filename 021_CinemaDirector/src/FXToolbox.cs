/*
 * Switches entries in m_Objects by integer key, acting on every entry whose m_Key matches, so
 * several objects can share one key. EmitOn and EmitOff toggle the particle emission module, while
 * ActiveOn and ActiveOff set the GameObject's active state. The read-only string fields only
 * display these method signatures in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXToolbox : MonoBehaviour
{
    [ ReadOnly] public string ToStartTheParticleEmission = " EmitOn (int Key) ";
    [ ReadOnly] public string ToStopTheParticleEmission = " EmitOff (int Key) ";
    [ ReadOnly] public string ToEnableTheGameObject = " ActiveOn (int Key) ";
    [ ReadOnly] public string ToDisableTheGameObject = " ActiveOff (int Key) ";


    [System.Serializable]
    public class ObjectReference
    {
        public int m_Key;
        public GameObject m_Object;

        private ParticleSystem m_ParticleSystemRef;
        public ParticleSystem m_ParticleSystem
        {
            get
            {
                // Looks up the ParticleSystem on first access and caches it; a null result is not
                // cached, so the lookup repeats on each access.
                return m_ParticleSystemRef ?? (m_ParticleSystemRef = m_Object.GetComponent<ParticleSystem>());
            }
        }
    }

    public List<ObjectReference> m_Objects = new List<ObjectReference>();



    public void EmitOn(int aKey)
    {
        ParticleEmission(aKey, true);
    }

    public void EmitOff(int aKey)
    {
        ParticleEmission(aKey, false);
    }

    public void ActiveOn(int aKey)
    {
        GameObjectActivation(aKey, true);
    }

    public void ActiveOff(int aKey)
    {
        GameObjectActivation(aKey, false);
    }


    public void ParticleEmission(int aKey, bool aActive)
    {
        m_Objects.FindAll(a => a.m_Key == aKey).uForEach(aObj =>
            {
                if (aObj.m_ParticleSystem != null)
                {
                    // EmissionModule is a struct, yet setting enabled on this local copy changes
                    // the particle system itself.
                    ParticleSystem.EmissionModule aEmitter = aObj.m_ParticleSystem.emission;
                    aEmitter.enabled = aActive;
                }
            }
        );
    }

    public void GameObjectActivation(int aKey, bool aActive)
    {
        m_Objects.FindAll(a => a.m_Key == aKey).uForEach(aObj =>
            {
               
                aObj.m_Object.SetActive(aActive);
            }
        );
    }
}
