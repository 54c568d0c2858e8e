/*
 * Holds an inspector-editable list of particle systems, starting empty; it has no behaviour of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListFxParticleSystem : MonoBehaviour
{
    public List<ParticleSystem> ListFxParticlesSystem = new List<ParticleSystem>();

    public ListFxParticleSystem()
    {
    }
}
