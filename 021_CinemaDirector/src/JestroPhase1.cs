/*
 * Holds phase-one tuning and the phase that uses it. Init registers a fire-projectile action and a
 * summon action, with cooldowns taken from the data, then calls the base Init. SummonEnemies runs
 * a coroutine on the Jestro component. That coroutine launches arcing fireballs to points around a
 * centre, and each fireball later spawns an enemy where it lands. Destroy stops that coroutine and
 * returns fireballs still in flight to the pool before the base unsubscribes.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class JestroPhase1Data
{
    //Phase 1
    /*----------------------------------------------------------------------*/
    public float FireProjectileCooldown = 3f; public float FireProjectileBurnDuration = 4f, FireProjectileBurnFrequency = 0.8f, FireProjectileSpeed = 6f;
    /// <summary>
    /// Both summon bounds are inclusive, because the coroutine adds one to the maximum for the
    /// integer random range.
    /// </summary>
    public float SummonEnemyCooldown = 15f; public int SummonEnemyMin = 2, SummonEnemyMax = 5; public float SummonEnemyEliteChance = 0f;
    /*----------------------------------------------------------------------*/

}

public class JestroPhase1 : JestroPhase
{
    private JestroPhase1Data mJestroData;

    //To spawn enemies
    private RData m_SpawnEnemyImpactFX;
    private RData m_SpawnEnemyProjectileFX;
    private List<PlayingFX> m_SpawningEnemies;
    private Coroutine m_SummonCoroutine;

    #region IPhase interface
    public override void Init(Jestro aRef)
    {
        // The cast assumes the enemy data is a JestroData, and Phase1Data must be set.
        JestroData lData = aRef.GetData() as JestroData;
        mJestroData = lData.Phase1Data;

        m_SpawnEnemyImpactFX = lData.m_SpawnEnemyImpact;
        m_SpawnEnemyProjectileFX = lData.m_SpawnEnemyProjectile;

        mActions.Add(new JestroActionData(JESTRO_STATE.THROW_FIRE, mJestroData.FireProjectileCooldown));
        mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_ENEMIES, mJestroData.SummonEnemyCooldown));

        // The summon action is the last one added. It gets a cooldown condition on "CanSpawnEnemy"
        // with AND combining.
        mActions[mActions.Count - 1].ConditionsAreOR = false;
        mActions[mActions.Count - 1].AddCooldownCondition(new ActionCondition(aRef, "CanSpawnEnemy", true));

        //Instantiate projectile pool
        m_SpawningEnemies = new List<PlayingFX>();

        // The base Init runs after the actions exist, because it subscribes the idle hook that
        // refills their cooldowns.
        base.Init(aRef);
    }

    public override void Destroy()
    {
        if (m_SummonCoroutine != null)
        {
            mJestro.StopCoroutine(m_SummonCoroutine);
        }
        for (int i = 0; i < m_SpawningEnemies.Count; i++)
        {
            // The implicit bool check skips destroyed objects, and only fireballs still active are
            // pooled; the whole list is cleared afterwards.
            if (m_SpawningEnemies[i] && m_SpawningEnemies[i].gameObject.activeInHierarchy)
            {
                m_SpawningEnemies[i].AddToPool();
                m_SpawningEnemies[i] = null;
            }
        }
        m_SpawningEnemies.Clear();

        base.Destroy();
    }

    public override void SummonEnemies(Vector3 aSpawnPos)
    {
        // The handle is kept so that Destroy can stop the coroutine on Jestro.
        m_SummonCoroutine = mJestro.StartCoroutine(SummonEnemiesCoroutine(aSpawnPos));
    }
    #endregion

    #region Summon enemies
    private IEnumerator SummonEnemiesCoroutine(Vector3 aSpawnPos)
    {
        //Summon
        int lEnemyAmount = UnityEngine.Random.Range(mJestroData.SummonEnemyMin, mJestroData.SummonEnemyMax + 1);
        // The angles spread evenly around a full circle. For example, 4 enemies step by π/2,
        // giving directions of 0, 90, 180 and 270 degrees.
        float lAnglePerSpawn = Mathf.PI * 2 / lEnemyAmount;
        float lCounter = 0f;      
        for (int i = 0; i < lEnemyAmount; i++)
        {
            //Calculate land position of projectile
            Vector3 lLandPosition = aSpawnPos;
            // Sin drives x and cos drives z, so the first fireball heads along +z. x and z each
            // draw their own radius between 4 and 6, so the points are not on an exact circle.
            lLandPosition.x = aSpawnPos.x + Mathf.Sin(lCounter) * UnityEngine.Random.Range(4f, 6f);
            lLandPosition.z = aSpawnPos.z + Mathf.Cos(lCounter) * UnityEngine.Random.Range(4f, 6f);
            lCounter += lAnglePerSpawn;

            //Define enemy type
            EEnemy lEnemyToSpawn = UnityEngine.Random.Range(0, 101) <= 80 ? EEnemy.GOBLIN : EEnemy.FIERY_GOBLIN;

            //Spawn fireball from spawnpos to landpos
            PlayingFX lSpawningEnemy = MonoSingleton<FXManager>.Instance.PlayFX(m_SpawnEnemyProjectileFX, aSpawnPos, Vector3.up, 0f, "CombatSpecific");

            //Check if position is valid
            lLandPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(lSpawningEnemy.GetComponent<Collider>(), lLandPosition, 0f);
            // The landing point was first moved into the arena. The enemy type comes from a draw
            // of 0 to 100, which picks a goblin for 81 of the 101 values. The arc height is random
            // between 4 and 8.
            lSpawningEnemy.GetComponent<SummonEnemyFireball>().Init(aSpawnPos, lLandPosition, UnityEngine.Random.Range(4f, 8f), lEnemyToSpawn, m_SpawnEnemyImpactFX);
            // The fireball is tracked here so Destroy can return it while it is still in flight.
            m_SpawningEnemies.Add(lSpawningEnemy);

            MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SummonMonster_SFX", mJestro.transform);
            // Launches are 0.125 seconds apart, so five enemies take about 0.625 seconds before
            // the handle clears.
            yield return new WaitForSeconds(0.125f);
        }

        // Clearing the handle stops Destroy from trying to halt a coroutine that has already
        // finished.
        m_SummonCoroutine = null;
    }
    #endregion
}
