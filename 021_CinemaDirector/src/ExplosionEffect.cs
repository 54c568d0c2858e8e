/*
 * A status effect for a knight that shows an aura, a chest glow and a looping sound, and explodes
 * at a fixed interval, hitting every targetable enemy in range. Init starts the visuals and the
 * explosion coroutine. EndEffect fades the visuals and the sound over one second and stops the
 * explosions.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class ExplosionEffect : StatusEffect
{
    private KnightController m_Knight;
    private ExplosionEffectData m_Data;

    private AudioObject m_LoopSFX;
    private PlayingFX m_AuraFX;
    private PlayingFX m_GlowFX;

    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);
        m_Data = aStatusData as ExplosionEffectData;
        // The holder is cast to KnightController, and both Init and the explosion loop use its
        // transforms.
        m_Knight = m_Controller as KnightController;

        if (!RData.IsNullOrEmpty(m_Data.m_AuraFX))
        {
            m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AuraFX, m_Knight.transform.position, Vector3.zero, -1, m_Data.m_PoolName);
            m_AuraFX.transform.SetParent(m_Knight.transform);
        }

        if (!RData.IsNullOrEmpty(m_Data.m_GlowFX))
        {
            m_GlowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GlowFX, m_Knight.KnightVisualRef.ChestTransform.position, Vector3.zero, -1, m_Data.m_PoolName);
            m_GlowFX.transform.SetParent(m_Knight.KnightVisualRef.ChestTransform);
        }

        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Data.m_LoopSFX, m_Knight.transform.position, 0f, 500f);
        if (m_LoopSFX != null)
        {
            // Clearing the reference when playback completes keeps EndEffect from fading an
            // already finished sound object.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }

        StartCoroutine("MakeExplosions");
    }

    IEnumerator MakeExplosions()
    {
        // Runs until EndEffect stops it. The first explosion happens as soon as Init starts the
        // coroutine, then one follows every m_ExplosionDelay seconds.
        while (true)
        {
            BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_ExplodeSFX, m_Knight.transform);
            var lFXObject = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_StatusEffectFX, m_Knight.KnightVisualRef.ChestTransform.position, Vector3.zero, 2f, m_Data.m_PoolName);

            var enemies = CombatEnemyUtil.GetEnemiesInRange(m_Knight.transform.position, m_Data.m_ExplosionRange);

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] != null && enemies[i].IsTargetable())
                {
                    enemies[i].ReceiveHit(m_Data.m_HitData);
                }
            }

            yield return new WaitForSeconds(m_Data.m_ExplosionDelay);
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();
        
        if (m_AuraFX != null)
            m_AuraFX.FadeAndAddToPool(1f);

        if (m_GlowFX != null)
            m_GlowFX.FadeAndAddToPool(1f);

        if (m_LoopSFX != null)
            m_LoopSFX.FadeOut(1f);

        // Stops the coroutine by the same name it was started with.
        StopCoroutine("MakeExplosions");
    }
}
