/*
 * A per-enemy visual that follows the target's overhead point and shows a boxer for a delay. It
 * then swaps to the wedgie and, one second later, raises OnWedgieDone with the target. If the
 * target dies first, the enclosing PlayingFX is returned to the pool. Both pool hooks reset the
 * visuals; entering the pool also unhooks the death handler and stops the timer.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;

using BelmeZa;
public class WedgieOfDoomBoxer : MonoBehaviour, IPoolableObject
{

    public GameObject m_Boxer;
    public GameObject m_Wedgie;

    private float m_Delay;

    private CharacterController m_Controller;
    public event Action<WedgieOfDoomBoxer, CharacterController> OnWedgieDone;

    public void Init(CharacterController aController, float aWedgieDelay)
    {
        m_Controller = aController;
        m_Controller.DeathReached += OnDeathReached;
        m_Delay = aWedgieDelay;
        m_Boxer.SetActive(true);
        m_Wedgie.SetActive(false);
        // Started by name so OnEnterPool can stop it by the same name.
        StartCoroutine("WaitAndMakeWedgie");
    }

    private void Update()
    {
        if (m_Controller == null)
        {
            return;
        }

        // Followed each frame so the visual stays over the enemy as it moves.
        transform.position = m_Controller.VisualReference.OverheadTransform.position;
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnDeathReached;
        // The boxer lives under a PlayingFX; returning that parent to the pool ends the whole
        // effect.
        PlayingFX lPlayingFx = GetComponentInParent<PlayingFX>();
        if (lPlayingFx != null)
        {
            lPlayingFx.AddToPool();
            lPlayingFx = null;
        }
    }

    public void OnEnterPool()
    {
        if (m_Controller != null)
        {
            m_Controller.DeathReached -= OnDeathReached;
        }
        m_Boxer.SetActive(true);
        m_Wedgie.SetActive(false);
        StopCoroutine("WaitAndMakeWedgie");
    }

    public void OnExitPool()
    {
        m_Boxer.SetActive(true);
        m_Wedgie.SetActive(false);
    }

    private IEnumerator WaitAndMakeWedgie()
    {
        yield return new WaitForSeconds(m_Delay);
        m_Boxer.SetActive(false);
        m_Wedgie.SetActive(true);
        yield return new WaitForSeconds(1f);
        // With no listener attached the wedgie just ends without a callback.
        if (OnWedgieDone != null)
        {
            OnWedgieDone(this, m_Controller);
        }
    }
}
