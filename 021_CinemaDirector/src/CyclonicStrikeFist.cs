/*
 * Drives one fist of the cyclonic strike. Init starts a per-frame loop that, once m_HitRateInSec
 * has elapsed, strikes the first enemy the collision sampler finds with knockback, a hit effect, a
 * strong hit and a punch sound. Live hit effects and punch sounds are tracked so a canceled power
 * can pool and stop them at once. Each effect also removes itself from tracking when it returns to
 * the pool by itself.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class CyclonicStrikeFist : CyclonicStrikePower
{
    // Reference
    public CollisionSampler m_CollisionSampler;

    // FX
    public RData m_FistExplosion;

    // Private
    private KnightController m_Caster;
    private CyclonicStrikeData m_PowerData;
    private float m_HitTimer;

    private List<PlayingFX> m_HitFXList;
    private List<AudioObject> m_PunchSfxList;

    public void Init(KnightController a_Caster, CyclonicStrikeData a_PowerData)
    {
        m_Caster = a_Caster;
        m_PowerData = a_PowerData;
        
        m_HitFXList = new List<PlayingFX>();
        m_PunchSfxList = new List<AudioObject>();
        StartCoroutine(CollisionWithEnemies());
    }

    public void ManagePowerDoneFist(bool aIsPowerCanceled)
    {
        // Stopping the coroutine ends further hits; on a normal finish the effects and sounds are
        // left to complete by themselves.
        StopAllCoroutines();

        if (aIsPowerCanceled)
        {
            // Disable FX manually
            if (m_HitFXList != null)
            {
                for (int i = 0; i < m_HitFXList.Count; i++)
                {
                    if (m_HitFXList[i] != null)
                    {
                        // Unsubscribing before AddToPool keeps OnFXAddedToPool from removing
                        // entries while this loop walks the list.
                        m_HitFXList[i].OnAddedToPool -= OnFXAddedToPool;
                        m_HitFXList[i].AddToPool();
                    }
                }
                m_HitFXList = null;
            }

            // Stop all punch sfxs
            if (m_PunchSfxList != null)
            {
                for (int i = 0; i < m_PunchSfxList.Count; i++)
                {
                    if (m_PunchSfxList[i] != null)
                    {
                        m_PunchSfxList[i].Stop();
                    }
                }
                m_PunchSfxList = null;
            }
        }
    }

    IEnumerator CollisionWithEnemies()
    {
        while (true)
        {
            m_HitTimer += Time.deltaTime;

            // The timer resets only when an enemy is struck, so with no enemy the sampler is
            // polled every frame until one appears. The break below limits hits to one enemy per
            // interval.
            if (m_HitTimer >= m_PowerData.m_HitRateInSec)
            {
                List<GameObject> lCollisions = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);
                
                // Note : List must be handled in reverse order, since the list is being changed (by destroying command) in the callbacks
                for (int i = lCollisions.Count - 1; i >= 0; i--)
                {
                    EnemyController lEnemy = lCollisions[i].GetComponent<EnemyController>();

                    if (lEnemy != null)
                    {
                        // Knockback runs from the caster toward the fist, flattened to the ground
                        // plane; for example, a fist 3 units ahead and 1 up of the caster gives
                        // (0,0,1).
                        Vector3 aDir = transform.position - m_Caster.transform.position;
                        aDir.y = 0;
                        aDir.Normalize();
                        PowerfulHit(aDir, lEnemy);
                        m_HitTimer = 0f;
                        break;
                    }
                }
            }

            yield return null;
        }
    }

    void PowerfulHit(Vector3 aDir, EnemyController aEnemy)
    {
        // Enemies immune to the power color only show the immune icon for 1.5 seconds and get no
        // knockback, damage, effect or sound.
        if (aEnemy.IsImmuneToColor(m_PowerData.GenericData.PowerColor))
        {
            aEnemy.AddIcon(EFX.IMMUNE_ICON, 1.5f, "CombatGeneric");
            return;
        }
        else
        {
            // Knockback
            aEnemy.KnockBack(aDir, m_PowerData.m_KnockbackForce);
        }
       
        Vector3 lOffset = new Vector3(0, m_PowerData.m_FistExplosionHeight, 0);
        PlayingFX lFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_HitFX, aEnemy.transform.position + lOffset, Vector3.up, 3f, "Power", 1f, false, false);
        // Tracking the effect lets ManagePowerDoneFist pool it early; the callback drops it from
        // the list when it returns to the pool by itself.
        lFX.OnAddedToPool += OnFXAddedToPool;
        m_HitFXList.Add(lFX);

        // Hit                                  
        HitData lHitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement);
        lHitData.AttackPowerPercent = m_PowerData.m_AttackPowerPercent;
        lHitData.PowerColor = m_PowerData.GenericData.PowerColor;
        lHitData.HitStrength = EHitStrength.STRONG;
        aEnemy.ReceiveHit(lHitData);
                                           
        AudioObject punchSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("CyclonicStrike_Punch_SFX", aEnemy.transform);
        if (punchSfx != null)
        {
            punchSfx.SetPlayingCompleteCallback((aAudioObject) => { punchSfx = null; });
            m_PunchSfxList.Add(punchSfx);
        }
    }

    private void OnFXAddedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnFXAddedToPool;
        m_HitFXList.Remove(aFX);
    }
}
