/*
 * Plays the FORTREX_DUST effect at this object's position on start and parents it here so it
 * follows the object. On destroy, the effect goes back to the FX pool.
 */
using UnityEngine;
using BelmeZa;


public class FortrexTerrainFX : UnityBehaviour
{
    private PlayingFX m_PlayingFX;

    private void Start()
    {
        m_PlayingFX = FXManager.Instance.PlayFX(EFX.FORTREX_DUST, transform.position, Vector3.forward, 0, "Map", -1, false);
        m_PlayingFX.gameObject.SetActive(false);
        m_PlayingFX.transform.SetParent(transform, true);
        m_PlayingFX.gameObject.SetActive(true);
    }

    protected void OnDestroy()
    {
        if (m_PlayingFX != null)
        {
            m_PlayingFX.AddToPool();
            m_PlayingFX = null;
        }
        base.OnDestroy();
    }
}
