/*
 * Runs a piranha puddle. Spawn places the root at the caster and m_ToMove at the chosen point,
 * starts DissolveAndSpawn and listens for power end. The sequence fades in, shows the puddle,
 * fades out, and then checks every frame for an enemy in the sampler. Once one is found, piranhas
 * spawn one at a time, and each bites the enemies inside at that moment; the power is then forced
 * done. mPowerDone, set when the power ends, stops the waiting and spawning loops.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class WaterPuddle : MonoBehaviour, IPoolableObject
{
    public GameObject m_ToMove;
    public GameObject m_ToDissolve;
    public GameObject m_Puddle;
    public CollisionSampler m_Sampler;

    /// <summary>
    /// Passed to each piranha so its hits count as the caster's.
    /// </summary>
    private KnightController m_Caster;

    /// <summary>
    /// Set by OnDurationDone and cleared in OnExitPool.
    /// </summary>
    private bool mPowerDone;

    public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, KnightController a_Caster)
    {
        m_Caster = a_Caster;
        transform.position = aSpawnFrom;
        m_ToMove.transform.position = aSpawnPosition;

        StopCoroutine("DissolveAndSpawn");
        StartCoroutine("DissolveAndSpawn");
        // Removed again in OnDurationDone or, failing that, in OnEnterPool.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnDurationDone;
    }

    private void OnDurationDone(EPower aPower)
    {
        // Only this puddle's own power end stops listening and marks it done; another power's end
        // is ignored.
        if(aPower == EPower.PIRANHA_BITE)
        {
            MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnDurationDone;
            mPowerDone = true;
        }
    }

    private IEnumerator DissolveAndSpawn()
    {
        float progress = 0.0f;
        // Progress grows by frame time, so the fade-in takes about one second and ends at or just
        // above 1.
        while (progress < 1.0f)
        {
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
            progress += Time.deltaTime;
            yield return null;
        }
        m_Puddle.SetActive(true);

        // The fade-out runs from wherever progress stopped down to zero or just below.
        yield return new WaitForSeconds(0.25f);
        while (progress > 0.0f)
        {
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
            progress -= Time.deltaTime;
            yield return null;
        }
        // Enemy checks start only after the fade-out ends.
        StopCoroutine("SampleCollisions");
        StartCoroutine("SampleCollisions");
    }

    private IEnumerator SampleCollisions()
    {
        bool foundEnemy = false;
        while(foundEnemy == false)
        {
            // If the power ends before any enemy enters, no piranhas spawn and this coroutine does
            // not force the power done.
            if (mPowerDone)
            {
                break;
            }

            List<GameObject> collisions = m_Sampler.GetCollisions(LayerMaskConstants.ENEMY);
            if (collisions.Count != 0)
            {
                for(int i = 0; i<collisions.Count; i++)
                {
                    EnemyController enemyController = collisions[i].GetComponent<EnemyController>();
                    if(enemyController != null)
                    {
                        // The first collider with an EnemyController starts spawning; the loop
                        // exits after this frame's yield.
                        foundEnemy = true;
                        StartCoroutine(SpawnPiranhas(enemyController));
                        break;
                    }
                }
            }
            yield return null;
        }
    }

    private IEnumerator SpawnPiranhas(EnemyController aEnemy)
    {
        PiranhaBiteData powerData = PowerUtil.GetPowerData(EPower.PIRANHA_BITE).SpecificData as PiranhaBiteData;

        // With PiranhaCount 3 and PiranhaFrequency 0.5, piranhas appear at 0, 0.5 and 1.0 s, and
        // the power is forced done at 1.5 s; with 0, it is forced done at once.
        int pirhanaCount = powerData.PiranhaCount;
        while (pirhanaCount >= 1)
        {
            if (mPowerDone)
            {
                break;
            }
            // The target list is rebuilt for each piranha from the enemies in the sampler right
            // now.
            List<EnemyController> enemyList = new List<EnemyController>();
            List<GameObject> collisions = m_Sampler.GetCollisions(LayerMaskConstants.ENEMY);
            for(int i = 0; i<collisions.Count; i++)
            {
                EnemyController enemycontroller = collisions[i].GetComponent<EnemyController>();
                if(enemycontroller != null)
                {
                    enemyList.Add(enemycontroller);
                }
            }
            
            Vector3 spawnPos = m_Puddle.transform.position;
            GameObject piranhaGO = MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA, spawnPos, Vector3.forward, 0f, "Power").gameObject;
            // Each piranha gets a random yaw from 0 to 360 degrees.
            piranhaGO.transform.rotation = Quaternion.Euler(new Vector3(0,Random.Range(0f,360f),0));
            piranhaGO.GetComponent<Piranha>().Init(enemyList, m_Caster);
            pirhanaCount--;
            yield return new WaitForSeconds(powerData.PiranhaFrequency);
        }
        // Also reached when the power-done flag breaks the loop early.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(powerData.GenericData.PowerID);
    }



    public void OnEnterPool()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnDurationDone;
    }

    public void OnExitPool()
    {
        // Cleared on reuse; the puddle stays hidden until the next fade-in shows it.
        mPowerDone = false;
        m_Puddle.SetActive(false);
    }
    
}
