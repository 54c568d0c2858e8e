/*
 * A pooled trigger zone heals the caster while a player-layer collider is inside it. Init stores
 * the caster and data, then enables the collider after m_ActivateDuration. Entering adds a
 * HealEffect to the caster, and leaving, or returning to the pool, ends the last one added.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class SerpentAOE : UnityBehaviour, IPoolableObject
{
    private CharacterController m_Caster;
    private SerpentOfAntivirusData m_Data;
    private HealEffect m_HealEffect;

    public virtual void OnEnterPool()
    {
        // The collider is switched off on pool entry, so a reused zone stays inert until Init's
        // delay re-enables it.
        GetComponent<Collider>().enabled = false;

        if (m_HealEffect != null)
        {
            // A heal still running when the zone is recycled is ended here.
            m_HealEffect.EndEffect();
        }
    }

    public virtual void OnExitPool()
    {
    }

    private IEnumerator ActivateCollider()
    {
        yield return new WaitForSeconds(m_Data.m_ActivateDuration);

        GetComponent<Collider>().enabled = true;
    }

    public void Init(CharacterController aCaster, SerpentOfAntivirusData aData)
    {
        m_Caster = aCaster;
        m_Data = aData;

        StartCoroutine(ActivateCollider());
    }

    void OnTriggerEnter(Collider aCol)
    {
        // This is a layer-mask test. A collider on layer 8 gives 1 << 8 = 256, which passes only
        // if that bit is set in Layers.PLAYER.
        if ((1 << aCol.gameObject.layer & Layers.PLAYER) != 0)
        {
            AddEffect();
        }
    }

    void OnTriggerExit(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & Layers.PLAYER) != 0)
        {
            if (m_HealEffect != null)
            {
                m_HealEffect.EndEffect();
            }
        }
    }

    void AddEffect()
    {
        // The heal always goes on m_Caster, not on the collider that entered. Each entry
        // overwrites m_HealEffect, so only the latest one can be ended on exit.
        m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_Data.GenericData.PowerColor, false);
        if (m_HealEffect != null)
        {
            // Duration and heal percentage are both scaled by the power color through PowerUtil
            // before they are passed to the effect.
            float l_Duration = PowerUtil.GetDuration(m_Data.m_HealDuration, m_Data.GenericData.PowerColor);
            float l_HealPercentage = PowerUtil.GetEffect(m_Data.m_HealPercentage, m_Data.GenericData.PowerColor);

            HealEffectData l_Data = new HealEffectData(l_HealPercentage, m_Data.m_HealFrequence, 0.0f);
            l_Data.m_Duration = l_Duration;
            l_Data.m_StatusEffectFX = m_Data.m_HealFX;
            l_Data.m_Caster = m_Caster;
            l_Data.m_StatusClass = typeof(HealEffect);
            l_Data.m_PowerColor = m_Data.GenericData.PowerColor;
            l_Data.m_PowerElement = m_Data.GenericData.m_PowerElement;

            m_HealEffect.Init(l_Data);
        }
    }
}
