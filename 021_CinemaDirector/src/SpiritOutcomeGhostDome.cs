/*
 * Sits on the dome FX. Init adds the vulnerability status to its EffectZone and hooks the zone's
 * sampler, so characters entering get a DamageOverTimeEffect and characters leaving have theirs
 * ended. KillDome ends the DOT on characters the zone still lists, unhooks both handlers and pools
 * the FX.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritOutcomeGhostDome : UnityBehaviour
{
    public EffectZone mZone;
    private DamageOverTimeData mDOTData;

    public void Init(DamageOverTimeData aDOTData, ReceivedDamageModifierEffectData aWeakerData)
    {
        mDOTData = aDOTData;
        mZone.AddStatus(aWeakerData);
        mZone.m_CollisionSampler.OnCollisionStart += OnGiveDot;
        mZone.m_CollisionSampler.OnCollisionEnd += OnRemoveDot;
    }

    private void OnGiveDot(GameObject aEnemyObject)
    {
        CharacterController character = aEnemyObject.GetComponent<CharacterController>();
        // Any existing DamageOverTimeEffect, from whatever source, blocks adding a second one.
        if (character.GetComponent<DamageOverTimeEffect>())
        {
            return;
        }
        // AddStatusEffect may return nothing; Init runs only on a real effect.
        DamageOverTimeEffect statusEffect = character.AddStatusEffect<DamageOverTimeEffect>(mDOTData.m_PowerColor, false);
        if (statusEffect)
        {
            statusEffect.Init(mDOTData);
        }
    }

    private void OnRemoveDot(GameObject aEnemyObject)
    {
        CharacterController character = aEnemyObject.GetComponent<CharacterController>();
        // Ends whatever DamageOverTimeEffect the character carries, not only one added by this
        // dome.
        DamageOverTimeEffect dotEffect = character.GetComponent<DamageOverTimeEffect>();
        if (dotEffect)
        {
            dotEffect.EndEffect();
        }
    }

    private void EndDotOnEnemies()
    {
        // A snapshot of the affected characters is taken before any effect is ended.
        List<CharacterController> listEnemies = new List<CharacterController>(mZone.ListCharacterAffected.Keys);
        if (listEnemies != null)
        {
            for (int i = 0; i < listEnemies.Count; i++)
            {
                OnRemoveDot(listEnemies[i].gameObject);
            }
            listEnemies.Clear();
            listEnemies = null;
        }
    }

    public void KillDome()
    {
        // DOTs are ended before the handlers are removed, while the zone still lists its
        // characters.
        EndDotOnEnemies();
        mZone.m_CollisionSampler.OnCollisionStart -= OnGiveDot;
        mZone.m_CollisionSampler.OnCollisionEnd -= OnRemoveDot;

        PlayingFX fxContainer = GetComponent<PlayingFX>();
        if (fxContainer)
        {
            fxContainer.AddToPool();
            fxContainer = null;
        }
    }
}
