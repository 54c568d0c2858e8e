/*
 * Web object that paralyzes enemies while they stand in its trigger. Its collider stays off for a
 * set delay after Init. Enemies entering after that are paralyzed and, if targetable, added to the
 * list the power passed in; leaving the web ends their paralysis and removes them. Entering the
 * pool ends paralysis for any enemy still listed.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class SilkSpiderWeb : MonoBehaviour, IPoolableObject
{
    private SilkSpiderData m_PowerData;
    /// <summary>
    /// Same list object as the power's poison list, so additions here decide who gets poisoned, and
    /// Clear on the power side empties it here too.
    /// </summary>
    private List<CharacterController> m_ParalyzedEnemies;
    public void Init(SilkSpiderData aData, List<CharacterController> aEnemies)
    {
        GetComponent<Collider>().enabled = false;
        m_PowerData = aData;
        StartCoroutine(WaitToEnableCollider());
        m_ParalyzedEnemies = aEnemies;
    }

    private IEnumerator WaitToEnableCollider()
    {
        yield return new WaitForSeconds(m_PowerData.m_EnableColliderTimer);
        GetComponent<Collider>().enabled = true;
    }

    private void AddParalyzedEffect(CharacterController aEnemy)
    {
        if (aEnemy != null)
        {
            ParalyzedEffect L_StatusEffect = aEnemy.AddStatusEffect<ParalyzedEffect>(m_PowerData.GenericData.PowerColor);
            if (L_StatusEffect != null)
            {
                ParalyzedEffectData L_Data = new ParalyzedEffectData();
                // Lasts the spider's wait plus its life, e.g. 1.5 s + 3 s gives 4.5 s, which
                // matches the moment the explosion lifts paralysis.
                L_Data.m_Duration = m_PowerData.m_WaitSpiderTimer + m_PowerData.m_SpiderDuration;
                L_Data.m_StatusClass = typeof(ParalyzedEffect);
                L_Data.m_PowerColor = m_PowerData.GenericData.PowerColor;
                L_Data.m_PowerElement = m_PowerData.GenericData.m_PowerElement;
                L_StatusEffect.Init(L_Data);
            }
            // Non-targetable enemies are still paralyzed but are kept out of the list, so they are
            // neither poisoned nor counted toward the power's end.
            if(aEnemy.IsTargetable())
            {
                m_ParalyzedEnemies.Add(aEnemy);
            }
            
        }
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Shifts a bit for the collider's layer and tests it against the enemy mask; e.g. layer 9
        // gives 512, which passes only if bit 9 is set in the mask.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            AddParalyzedEffect(aCol.GetComponent<CharacterController>());
        }
    }

    private void OnTriggerExit(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            RemoveParalysedEffect(aCol.GetComponent<CharacterController>());
            // Removing the enemy from the shared list means it will not be poisoned when the
            // spider explodes.
            m_ParalyzedEnemies.Remove(aCol.GetComponent<CharacterController>());
        }
    }

    private void RemoveParalysedEffect(CharacterController aEnemy)
    {
        if (aEnemy != null)
        {
            ParalyzedEffect L_StatusEffect = aEnemy.GetComponent<ParalyzedEffect>();
            if (L_StatusEffect != null)
            {
                L_StatusEffect.EndEffect();
            }
        }
    }

    public void RemoveParalysedEffect(List<CharacterController> aEnemies)
    {
        if (aEnemies != null)
        {
            for (int i = 0; i < aEnemies.Count; ++i)
            {
                ParalyzedEffect L_StatusEffect = aEnemies[i].GetComponent<ParalyzedEffect>();
                if (L_StatusEffect != null)
                {
                    L_StatusEffect.EndEffect();
                }
            }
        }
    }

    public virtual void OnEnterPool()
    {
        // If the power has already cleared the shared list, this loop ends nothing.
        if(m_ParalyzedEnemies != null)
        for (int i = 0; i < m_ParalyzedEnemies.Count; ++i)
        {
            RemoveParalysedEffect(m_ParalyzedEnemies[i]);
        }
    }

    public virtual void OnExitPool() { }
}
