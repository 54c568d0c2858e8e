/*
 * Shows a landing FX the first time a pooled turkey hits the ground. Leaving the pool subscribes
 * to the sampler, and the first collision of any kind unsubscribes before the layer is checked.
 */
using UnityEngine;
using BelmeZa;

public class BigTurkeyTurkey : MonoBehaviour, IPoolableObject
{
    public GameObject           m_LandingFX = null;

    public CollisionSampler     m_Sampler = null;

    public void OnEnterPool()
    {
        m_LandingFX.SetActive(false);
        m_Sampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    {
        m_Sampler.OnCollisionStart += OnCollisionStart;
        m_LandingFX.SetActive(false);
    }

    private void OnCollisionStart(GameObject aOther)
    {
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        if (aOther != null &&
            aOther.layer == LayerConstants.GROUND)
        {
            m_LandingFX.SetActive(true);
        }
    }
}
