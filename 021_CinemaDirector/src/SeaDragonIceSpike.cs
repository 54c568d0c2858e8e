/*
 * Pooled ice-spike FX. On enable it glows, plays the appearing sound and starts a timer. After 1.5
 * s the spikes shatter, with a sound, and after another 1.5 s it returns itself to the pool.
 * Entering the pool resets the shattered and intact models for the next use.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SeaDragonIceSpike : MonoBehaviour, IPoolableObject
{
    public GameObject m_ShatterFX;
    public GameObject m_Spikes;
    public GameObject m_SpikesShattered;
    public GameObject m_GlowFX;

    public string m_SpikesAppearingSFX;
    public string m_SpikesExplodingSFX;

    void OnEnable() 
    {
        m_GlowFX.SetActive(true);
        // Starts on each enable, so every reuse from the pool replays the full cycle.
        StartCoroutine(WaitAndShater());
    }

    private IEnumerator WaitAndShater()
    {
        AudioManager.Instance.PlaySound(m_SpikesAppearingSFX, transform.position, null);
        yield return new WaitForSeconds(1.5f);

        m_ShatterFX.SetActive(true);
        m_Spikes.SetActive(false);

        AudioManager.Instance.PlaySound(m_SpikesExplodingSFX, transform);
  
        m_GlowFX.SetActive(false);

        StartCoroutine(WaitAndPool());
    }

    private IEnumerator WaitAndPool()
    {
        yield return new WaitForSeconds(1.5f);

        // The object is returned through its PlayingFX component, if it has one.
        PlayingFX fx = GetComponent<PlayingFX>();
        if(fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

	#region IPoolableObject implementation

	public void OnEnterPool ()
    {
        // Restores the intact look that WaitAndShater changed.
        m_ShatterFX.SetActive(false);
        m_Spikes.SetActive(true);
	}
	
	public void OnExitPool ()
    {
        AudioManager.Instance.PlaySound(m_SpikesAppearingSFX, transform.position, null);
	}

	#endregion
}
