/*
 * Exposes the trail FX's particle system so the trail can start and stop it.
 */
using UnityEngine;

public class SparkkChargeSeaDragonTrailReference : MonoBehaviour
{
    public ParticleSystem m_SeaDragonTrail;
}
