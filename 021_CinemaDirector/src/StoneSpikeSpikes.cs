/*
 * Runs the spike strike once its collision sampler reports a first contact. It shows the spikes,
 * waits DAMAGE_TIMING, then knocks back and hits every enemy within m_HitRadius. After
 * SHATTER_TIMING it swaps the spikes for the shatter object, and after END_POWER_TIMING it forces
 * the stone spike power done, 0.3 + 1 + 0.5 = 1.8 s after contact. Init must run first: it resets
 * visuals, stores the hit values and subscribes to the sampler. OnEnterPool removes the
 * subscriptions, stops coroutines and hides everything for reuse.
 */
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using UnityEngine;

//=========================================================================================
public class StoneSpikeSpikes : MonoBehaviour, IPoolableObject
{
    //=========================================================================================
    private const string SHATTER_SFX = "Shatter_SFX";
    private const string GROUND_HIT_SFX = "GroundHit_SFX";

    private const float Y_OFFSET = 0.5f;
    private const float SHATTER_TIMING = 1f;
    private const float END_POWER_TIMING = 0.5f;
    private const float DAMAGE_TIMING = 0.3f;

    //=========================================================================================
    public GameObject[] m_Spikes = new GameObject[4];
    public GameObject m_Shatter;
    public CollisionSampler m_CollisionSampler;

    List<CharacterController> m_Enemies;
    HitData m_HitData;
    float m_HitRadius;
    float m_KnockBackForce;

    //=========================================================================================
    public void Init(HitData aHitData, float aHitRadius, float aKnockBackForce)
    {
        // Visuals are reset and the sampler is switched off before the values are stored, so a
        // reused instance starts hidden.
        HideSpikes();
        m_CollisionSampler.enabled = false;
        m_Shatter.SetActive(false);

        m_HitData = aHitData;
        m_HitRadius = aHitRadius;
        m_KnockBackForce = aKnockBackForce;

        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }
    private void OnCollisionStart(GameObject aOther)
    {
        // Unsubscribing first means only the first contact starts the strike.
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        StartCoroutine(WaitAndApplyDamage());
    }

    private IEnumerator WaitAndApplyDamage()
    {
        SpawnSpikes();

        yield return new WaitForSeconds(DAMAGE_TIMING);

        // Kept in a field so OnEnterPool can later remove the landing handlers from these enemies.
        m_Enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position,
                                                      m_HitRadius,
                                                      null,
                                                      (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < m_Enemies.Count; i++)
        {
            // Every enemy in range is cast to EnemyController for KnockBack and OnLanding.
            EnemyController enemy = (EnemyController)m_Enemies[i];
            Vector3 direction = enemy.transform.position - this.transform.position;
            // Height is replaced by Y_OFFSET, giving the push an upward part; the vector's length
            // still grows with horizontal distance from the centre.
            direction.y = Y_OFFSET;
            // The force goes through PowerUtil.GetEffect with the RED colour, not the colour
            // stored in the hit.
            enemy.KnockBack(direction, PowerUtil.GetEffect(m_KnockBackForce, EPowerColor.RED));
            enemy.ReceiveHit(m_HitData);
            // Each handler is removed at the enemy's first landing or when this object enters the
            // pool.
            enemy.OnLanding += OnHitGround;
        }

        StartCoroutine(WaitAndShatterSpikes());

    }

    private void OnHitGround(EnemyController aEnemy)
    {
        aEnemy.OnLanding -= OnHitGround;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GROUND_HIT_SFX, aEnemy.transform.position);
    }

    private IEnumerator WaitAndShatterSpikes()
    {
        yield return new WaitForSeconds(SHATTER_TIMING);

        HideSpikes();
        m_Shatter.SetActive(true);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(SHATTER_SFX, this.transform.position);

        yield return new WaitForSeconds(END_POWER_TIMING);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(EPower.STONE_SPIKE);
    }
    
    private void SpawnSpikes()
    {
        for (int i = 0; i < m_Spikes.Length; ++i)
        {
            m_Spikes[i].SetActive(true);
        }
    }

    private void HideSpikes()
    {
        for (int i = 0; i < m_Spikes.Length; ++i)
        {
            m_Spikes[i].SetActive(false);
        }
    }

    public void OnEnterPool()
    {
        // Removing a handler that is not attached does nothing, so this holds whether or not a
        // contact happened.
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;

        if (m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; i++)
            {
                EnemyController enemy = (EnemyController)m_Enemies[i];
                enemy.OnLanding -= OnHitGround;
            }
        }

        StopAllCoroutines();
        HideSpikes();
        m_CollisionSampler.enabled = false;
        m_Shatter.SetActive(false);
    }
    
    public void OnExitPool()
    {

    }
}
