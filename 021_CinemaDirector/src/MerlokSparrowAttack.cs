/*
 * Drives one sparrow strike spawned by the tornado. Init caches tuning from TheSwordOfMerlokData,
 * then GoToAttack plays an impact FX on every enemy in both tornado sets and applies one shared
 * HitData and hit sound to each. A coroutine then flies the sparrow upward before returning
 * everything to the pool. m_Enemies is the state shared between those steps; AddToPool empties and
 * nulls it, so a later call (coroutine end, then OnPowerDone) skips the impact FX.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class MerlokSparrowAttack: AbstractSparrow
{
    private float m_AttackSpeed;
    private float m_HeightY;
    private float m_ImpactDuration;
    
    private Animator m_Animator;
    private RData m_ImpactFX;
    private List<SparrowEnemyType> m_Enemies;
    private string m_HitSFX;

    #region PoolManager

    /// <summary>
    /// The component is added with AddComponent at each spawn, so it removes itself from the FX
    /// object when that object enters the pool.
    /// </summary>
    public override void OnEnterPool()
    {
        Destroy(this);
    }

    public override void OnExitPool()
    {
    }

    #endregion

    public void Init(Transform aTornado, TheSwordOfMerlokData aData, HashSet<CharacterController> aSpinningEnemies,
        HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        m_Animator = GetComponentInChildren<Animator>();
        m_ImpactFX = aData.m_ImpactFX;
        m_HeightY = aData.m_SparrowFlyToHeight;
        m_Enemies = new List<SparrowEnemyType>();
        m_AttackSpeed = aData.m_SparrowAttackSpeed;
        m_ImpactDuration = aData.m_SparrowImpactDuration;
        m_HitSFX = aData.m_SparrowHitSFX;
        GoToAttack(aSpinningEnemies, aInTornadoNotSpinningEnemies, aHitData);
    }

    public void GoToAttack(HashSet<CharacterController> aSpinningEnemies,
        HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        foreach (CharacterController enemy in aSpinningEnemies)
        {
            // Spinning enemies get impact FX with no duration argument; the non-spinning ones
            // below are given m_ImpactDuration.
            PlayingFX impactFX = FXManager.Instance.PlayFX(m_ImpactFX, enemy.transform.position, Vector3.forward);

            m_Enemies.Add(new SparrowEnemyType(enemy, impactFX));
        }

        foreach (CharacterController enemy in aInTornadoNotSpinningEnemies)
        {
            PlayingFX impactFX = FXManager.Instance.PlayFX(m_ImpactFX, enemy.transform.position, Vector3.forward,
                m_ImpactDuration);

            m_Enemies.Add(new SparrowEnemyType(enemy, impactFX));
        }

        ReceiveHit(m_Enemies, aHitData);

        StartCoroutine(PlaySparrowAnim(m_Enemies));
    }

    private IEnumerator PlaySparrowAnim(List<SparrowEnemyType> aEnemies)
    {
        m_Animator.SetTrigger("PrepareDive");

        // The target keeps the current x and z, drops y to 0, then offsets along the sparrow's up
        // vector by m_HeightY.
        Vector3 targetPos = new Vector3(transform.position.x, 0f, transform.position.z) + transform.up*m_HeightY;
        transform.forward = Vector3.forward;

        // The climb ends when world y reaches m_HeightY; for example, height 10 and speed 5
        // starting from y = 0 take about 2 seconds.
        while (!ReachToHeight())
        {
            transform.position =    Vector3.MoveTowards(transform.position, targetPos, m_AttackSpeed * Time.deltaTime);

            yield return null;
        }

        m_Animator.SetTrigger("StartDive");

        // Short pause after the dive trigger before the sparrow and impact FX are pooled.
        yield return new WaitForSeconds(0.2f);

        AddToPool();
    }

    private void ReceiveHit(List<SparrowEnemyType> aEnemies, HitData aHitData)
    {
        for (int i = 0; i < aEnemies.Count; ++i)
        {
            aEnemies[i].m_Enemy.ReceiveHit(aHitData);

            GameAudioManager.Instance.Play3DSound(m_HitSFX, aEnemies[i].m_Enemy.transform.position, 0f);
        }
    }

    private void AddToPool()
    {
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
        }

        // The null check makes a second call harmless for the impact FX once the list has been
        // released.
        if (m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                m_Enemies[i].m_ImpactFX.AddToPool();
            }
            m_Enemies.Clear();
            m_Enemies = null;
        }
    }

    private bool ReachToHeight()
    {
        return transform.position.y >= m_HeightY;
    }

    public override void OnPowerDone()
    {
        StopAllCoroutines();
        AddToPool();
    }

    public class SparrowEnemyType
    {
        public CharacterController m_Enemy;
        public PlayingFX m_ImpactFX;

        public SparrowEnemyType(CharacterController aEnemy, PlayingFX aFX)
        {
            m_Enemy = aEnemy;
            m_ImpactFX = aFX;
        }
    }
}
