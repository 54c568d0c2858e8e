/*
 * A status effect that repeatedly strikes the enemy closest to its holder with a lightning bolt, a
 * sound and a hit, pausing one hit delay between attempts. Init starts the strike coroutine, and
 * PlayLightningFX stretches the bolt from caster to target. EndEffect returns the latest effects
 * to the pool and stops the strikes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectrocuteEffect : StatusEffect
{
    private ElectrocuteEffectData m_Data;
    private CharacterController m_Target;
    private GameObject[] m_Transforms;

    private PlayingFX m_LightningFX;
    private PlayingFX m_ImpactFX;

    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);
        // Holds the bolt's two endpoint objects, which are reassigned on every strike.
        m_Transforms = new GameObject[2];
        m_Data = aStatusData as ElectrocuteEffectData;
        StartCoroutine("ElectrocuteEnemy");
    }

    IEnumerator ElectrocuteEnemy()
    {
        // No new strike starts once TimeLeft is at most m_HitDely.
        while (TimeLeft > m_Data.m_HitDely)
        {
            m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_Distance);
            // If no target is found or it cannot be targeted, the strike is skipped but the delay
            // is still waited.
            if (m_Target != null && m_Target.IsTargetable())
            {
                PlayLightningFX();
                BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_SFX, m_Target.transform, 1, 0);
                m_Target.ReceiveHit(m_Data.m_HitData);
            }            
            
            yield return new WaitForSeconds(m_Data.m_HitDely);
        }
    }

    private void PlayLightningFX()
    {
        // Child 0 is placed m_FXSpawnDistance from the caster toward the target and child 1 on the
        // target's hit point; parenting each to its end keeps the bolt attached while both move.
        var lDirection = m_Target.transform.position - m_Caster.transform.position;
        lDirection.Normalize();

        m_LightningFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_LightningFX, m_Caster.transform.position, Vector3.zero, 1.0f, m_Data.m_PoolName);
        FXReference lLightningFXRef = m_LightningFX.GetComponent<FXReference>();

        m_Transforms[0] = lLightningFXRef.GetSpecificChild(0);
        m_Transforms[1] = lLightningFXRef.GetSpecificChild(1);
        m_Transforms[0].transform.position = m_Caster.transform.position + (lDirection * m_Data.m_FXSpawnDistance);
        m_Transforms[0].transform.SetParent(m_Caster.transform);
        m_Transforms[1].transform.position = m_Target.VisualReference.HitFXParent.position;
        m_Transforms[1].transform.SetParent(m_Target.VisualReference.HitFXParent);

        m_ImpactFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactFX, m_Target.transform.position, Vector3.zero, 1.0f, m_Data.m_PoolName);
        m_ImpactFX.transform.SetParent(m_Target.VisualReference.HitFXParent);
    }

    public override void EndEffect()
    {
        if (m_LightningFX != null)
        {
            m_LightningFX.AddToPool();
            m_LightningFX = null;
        }

        if (m_ImpactFX != null)
        {
            m_ImpactFX.AddToPool();
            m_ImpactFX = null;
        }

        // Coroutines stop before the base teardown, so no strike can run after the effect ends.
        StopAllCoroutines();
        base.EndEffect();
    }
}
