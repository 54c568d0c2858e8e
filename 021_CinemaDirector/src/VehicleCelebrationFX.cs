/*
 * Switches emission on and off for the particle systems that make up a celebration effect,
 * optionally including a separate intro system; null slots are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleCelebrationFX : MonoBehaviour
{
    public ParticleSystem m_CelebrationFXIn = null;
    public List<ParticleSystem> m_CelebrationFX = null;

    public void PlayCelebrationFX(bool aWithIn)
    {
        if (aWithIn)
        {
            if (m_CelebrationFXIn != null)
            {
                // EmissionModule is a struct, but setting enabled on this copy changes the
                // particle system it was read from.
                ParticleSystem.EmissionModule emission = m_CelebrationFXIn.emission;
                emission.enabled = true;
            }
        }

        for (int i = 0; i < m_CelebrationFX.Count; i++)
        {
            if (m_CelebrationFX[i] != null)
            {
                ParticleSystem.EmissionModule emission = m_CelebrationFX[i].emission;
                emission.enabled = true;
            }
        }
    }

    public void KillCelebrationFX()
    {
        // Unlike PlayCelebrationFX, this always turns the intro system off, whatever flag was
        // passed when it was played.
        if (m_CelebrationFXIn != null)
        {
            ParticleSystem.EmissionModule emission = m_CelebrationFXIn.emission;
            emission.enabled = false;
        }

        for (int i = 0; i < m_CelebrationFX.Count; i++)
        {
            if (m_CelebrationFX[i] != null)
            {
                ParticleSystem.EmissionModule emission = m_CelebrationFX[i].emission;
                emission.enabled = false;
            }
        }
    }
}
