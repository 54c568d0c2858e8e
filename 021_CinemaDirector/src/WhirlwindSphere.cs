/*
 * Drives the damage and pull of the whirlwind. Init copies the power settings into a
 * WhirlwindSphereData and starts ManageSphere. ManageSphere hands a damage-over-time status to the
 * EffectZone on this object once. Then, every frame, it asks enemies within the color-scaled pull
 * radius to be pulled toward this transform. Enemies that accept are kept in
 * m_EnnemiesCrowdControlled so they are asked only once, and ReleaseAttraction ends the pull on
 * all of them by PULL_ENEMY_ID.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class WhirlwindSphere : UnityBehaviour, IPoolableObject
{
    private const string PULL_ENEMY_ID = "Pull_Enemy_Wirlwind";
    public SphereCollider m_CurrentCollider;
    private List<EnemyController> m_EnnemiesCrowdControlled;
    private WhirlwindSphereData m_WhirlwindData;

    public void Init(WhirlwindData aData)
    {
        WhirlwindSphereData data = new WhirlwindSphereData()
        {
            Duration = aData.Duration,
            GenericData = aData.GenericData,
            m_FlatDamage = aData.m_FlatDamage,
            m_HammerHitSfxLinkage = aData.m_HammerHitSfxLinkage,
            m_HitFX = aData.m_HitFX,
            m_HitRate = aData.m_HitRate,
            m_Owner = aData.m_Owner,
            m_PullForce = aData.m_PullForce,
            m_PullRadius = aData.m_PullRadius,
            m_RatioDamage = aData.m_RatioDamage
        };

        Init(data);
    }

    public void Init(WhirlwindSphereData aData)
    {
        m_WhirlwindData = aData;
        m_EnnemiesCrowdControlled = new List<EnemyController>();

        // The coroutine is started by name on this component, so the power's StopAllCoroutines
        // call on the sphere ends the per-frame pull loop.
        StartCoroutine("ManageSphere");
    }

    private IEnumerator ManageSphere()
    {
        ApplyDamageZone();

        while (true)
        {
            yield return null;
            AttractEnnemies();
        }
    }

    private void ApplyDamageZone()
    {
        DamageOverTimeData overtImeData = new DamageOverTimeData();

        overtImeData.HitFrequency = m_WhirlwindData.m_HitRate;
        overtImeData.m_StatusClass = typeof(DamageOverTimeEffect);
        overtImeData.m_PowerColor = m_WhirlwindData.GenericData.PowerColor;

        HitData hitData = new HitData(
            m_WhirlwindData.m_FlatDamage,
            m_WhirlwindData.m_Owner,
            m_WhirlwindData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_WhirlwindData.m_RatioDamage,
            PowerColor = m_WhirlwindData.GenericData.PowerColor,
            HitFX = m_WhirlwindData.m_HitFX,
            FxPoolName = "Power",
            HitStrength = EHitStrength.WEAK,
            HitSoundName = m_WhirlwindData.m_HammerHitSfxLinkage
        };

        overtImeData.m_HitData = hitData;

        EffectZone zone = GetComponent<EffectZone>();
        // Without an EffectZone on this object, no damage status is added.
        if (zone != null)
        {
            zone.AddStatus(overtImeData);
        }
    }

    private void AttractEnnemies()
    {
        List<CharacterController> enemiesList = CombatEnemyUtil.GetEnemiesInRange(transform.position,
                                                                                PowerUtil.GetEffect(m_WhirlwindData.m_PullRadius, m_WhirlwindData.GenericData.PowerColor));
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyController enemy = enemiesList[i].gameObject.GetComponent<EnemyController>();
            // An enemy whose GetCrowdControlled returns false is not stored and is asked again on
            // the next frame. Enemies that accepted are skipped from then on.
            if (!m_EnnemiesCrowdControlled.Contains(enemy) &&
                enemy.GetCrowdControlled(
                    new CrowdControlledInfo(PULL_ENEMY_ID,
                                            typeof(PullEnemyBehavior),
                                            ECrowdControlPriority.BLIND,
                                            m_WhirlwindData.GenericData.PowerColor,
                                            m_WhirlwindData.m_PullForce,
                                             transform,
                                            PowerUtil.GetDuration(m_WhirlwindData.Duration , m_WhirlwindData.GenericData.PowerColor)
                    )
                )
            )
            {
                m_EnnemiesCrowdControlled.Add(enemy);
            }
        }
    }

    public void ReleaseAttraction()
    {
        // A second call, or a call before Init, returns here. Once the list is set to null,
        // AttractEnnemies must not run again, which is why the power stops this object's
        // coroutines before calling this.
        if(m_EnnemiesCrowdControlled == null)
        {
            return;
        }

        for (int i = m_EnnemiesCrowdControlled.Count, j = 0; j < i; ++j)
        {
            m_EnnemiesCrowdControlled[j].ReleaseCrowdControl(PULL_ENEMY_ID);
        }
        m_EnnemiesCrowdControlled.Clear();
        m_EnnemiesCrowdControlled = null;
    }

    /// <summary>
    /// Pooling resets nothing here; Init creates a fresh list and restarts the loop on each use.
    /// </summary>
    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    {
    }
}
