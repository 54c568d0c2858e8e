/*
 * Runs the lifecycle of the level's forbidden GPIs. The coroutines load each GPI's m_DataRData and
 * sound bank in sequence. InitForbiddenGPI then sizes the FX pools from every GPI's Data, hides
 * all GPIs and subscribes to combo-power, wave and trigger-zone events. Static GPIs appear
 * together through ShowForbiddenGPI. Each dynamic entry appears once, when its wave, boss phase or
 * trigger zone fires, and is then removed from the list. Every appearance goes through
 * ActivateForbiddenGPI, which plays smoke near the camera and raises the GPI out of the ground
 * over one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ForbiddenGPIManager : MonoSingleton<ForbiddenGPIManager>
{
    /// <summary>
    /// GPIs placed from the start. InitForbiddenGPI pools FX for them and hides them,
    /// ShowForbiddenGPI shows them all, and combo-power events burrow and unburrow them.
    /// </summary>
    public List<ForbiddenGPI> m_ForbiddenGPI;
    /// <summary>
    /// Entries are consumed: the handlers remove an entry as soon as its GPI is activated, so no
    /// entry triggers twice.
    /// </summary>
    public List<ForbiddenGPIDynamicInfo> m_ForbiddenGPIDynamic;
    public float m_CollisionRadius = 2.0f;

    protected override void Init()
    {
    }

    /// <summary>
    /// Each load is yielded in turn, so a caller that yields this coroutine resumes only after
    /// every GPI's m_DataRData has finished loading, one after another.
    /// </summary>
    public IEnumerator LoadForbiddenData()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            yield return m_ForbiddenGPI[i].m_DataRData.Load();
        }
    }

    public IEnumerator LoadGPIsSoundBanks()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            // The loads run one at a time as nested coroutines on this manager, in list order.
            yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(m_ForbiddenGPI[i].Data.m_ForbiddenGPISoundBank, SoundCategory.SFX.ToString()));
        }
    }

    public void InitForbiddenGPI()
    {
        // The pools are built before the GPIs are hidden; AddObjectToPool also calls
        // InitForbiddenGPI on each static GPI before reading its Data.
        AddObjectToPool();
        HideForbiddenGPI();

        // Only static GPIs react to these events. OnDestroy removes these two handlers and the
        // wave handler.
        ComboPowerManager.Instance.OnGroudPunched += BurrowAllForbiddenGPIs;
        ComboPowerManager.Instance.OnComboPowerFinished += UnBurrowAllForbiddenGPIs;

        EnemySpawnManager.Instance.OnWaveSpawnBegin += OnWaveSpawnBegin;

        for (int i = 0; i < m_ForbiddenGPIDynamic.Count; ++i)
        {
            // Dynamic GPIs start hidden. Only TriggerZone entries that have a sampler are
            // subscribed, so a TriggerZone entry without one never activates.
            m_ForbiddenGPIDynamic[i].m_ForbiddenGPI.gameObject.SetActive(false);
            if (m_ForbiddenGPIDynamic[i].m_TriggerType == ForbiddenGPIDynamicInfo.TriggerType.TriggerZone 
               && m_ForbiddenGPIDynamic[i].m_CollisionSampler != null )
            {
                m_ForbiddenGPIDynamic[i].m_CollisionSampler.OnCollisionStartDetailed += OnCollisionStartDetailed;
            }   
        }
    }
    
    public void ShowForbiddenGPI()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            ActivateForbiddenGPI(m_ForbiddenGPI[i]);
        }
    }

    /// <summary>
    /// Only deactivates; unlike ActivateForbiddenGPI it plays no FX and moves nothing.
    /// </summary>
    private void HideForbiddenGPI()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            m_ForbiddenGPI[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one pool size per FX RData across all static GPIs, then registers every pool with
    /// FXManager. Spawn-point lists scale by the GPI's spawn-point count and add up across GPIs.
    /// Per-GPI lists add up. Per-level lists keep the largest quantity. Null or empty RData entries
    /// are skipped.
    /// </summary>
    private void AddObjectToPool()
    {
        Dictionary<RData, int> lDictionary = new Dictionary<RData,int>();

        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            m_ForbiddenGPI[i].InitForbiddenGPI();
            
            List<PreloadingData> lList = m_ForbiddenGPI[i].Data.m_ToPreloadBySpawnPoint;
            for (int j = 0; j < lList.Count; ++j)
            {
                if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_ToPreloadBySpawnPoint[j].Object))
                {
                    if (lDictionary.ContainsKey(m_ForbiddenGPI[i].Data.m_ToPreloadBySpawnPoint[j].Object))
                    {
                        // For example, two GPIs with 3 spawn points each, listing the same FX with
                        // Quantity 2, give 3*2 + 3*2 = 12.
                        lDictionary[lList[j].Object] += m_ForbiddenGPI[i].m_SpawnPointFX.Count * m_ForbiddenGPI[i].Data.m_ToPreloadBySpawnPoint[j].Quantity;
                    }
                    else
                    {
                        lDictionary[lList[j].Object] = m_ForbiddenGPI[i].m_SpawnPointFX.Count * m_ForbiddenGPI[i].Data.m_ToPreloadBySpawnPoint[j].Quantity;
                    }
                }
            }

            lList = m_ForbiddenGPI[i].Data.m_ToPreloadByForbiddenGPI;
            for (int j = 0; j < lList.Count; ++j)
            {
                if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_ToPreloadByForbiddenGPI[j].Object))
                {
                    if (lDictionary.ContainsKey(m_ForbiddenGPI[i].Data.m_ToPreloadByForbiddenGPI[j].Object))
                    {
                        // Adds the plain quantity once per GPI: quantities 2 and 3 for the same FX
                        // on two GPIs give 5.
                        lDictionary[lList[j].Object] += m_ForbiddenGPI[i].Data.m_ToPreloadByForbiddenGPI[j].Quantity;
                    }
                    else
                    {
                        lDictionary[lList[j].Object] = m_ForbiddenGPI[i].Data.m_ToPreloadByForbiddenGPI[j].Quantity;
                    }
                }
            }

            lList = m_ForbiddenGPI[i].Data.m_ToPreloadByLevel;
            for (int j = 0; j < lList.Count; ++j)
            {
                if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_ToPreloadByLevel[j].Object))
                {
                    if (lDictionary.ContainsKey(m_ForbiddenGPI[i].Data.m_ToPreloadByLevel[j].Object))
                    {
                        // Level-wide needs are shared rather than stacked: quantities 4 and 7 for
                        // one FX give 7. A total counted earlier from other lists can also be
                        // lowered or raised to this maximum.
                        lDictionary[lList[j].Object] = Mathf.Max(lDictionary[lList[j].Object], m_ForbiddenGPI[i].Data.m_ToPreloadByLevel[j].Quantity);
                    }
                    else
                    {
                        lDictionary[lList[j].Object] = m_ForbiddenGPI[i].Data.m_ToPreloadByLevel[j].Quantity;
                    }
                }
            }

            if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_FirstContactFX))
            {
                // These three fixed counts overwrite any total the key had so far. An FX counted
                // 12 from spawn points becomes 1 here, though a later GPI's lists can add to it
                // again.
                lDictionary[m_ForbiddenGPI[i].Data.m_FirstContactFX] = 1;
            }

            if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_HitFX))
            {
                lDictionary[m_ForbiddenGPI[i].Data.m_HitFX] = 5;
            }

            if (!RData.IsNullOrEmpty(m_ForbiddenGPI[i].Data.m_InGPIIdleFX))
            {
                lDictionary[m_ForbiddenGPI[i].Data.m_InGPIIdleFX] = 1;
            }
        }

        // The smoke pool holds 5 no matter how many GPIs or spawn points exist; SpawnSmokeFX draws
        // from it.
        FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.Value[EFX.SMOKE_APPEAR], 5);
        foreach (KeyValuePair<RData, int> lFX in lDictionary)
        {
            FXManager.Instance.AddCombatSpecificPool(lFX.Key, lFX.Value);
        }
    }

    private void BurrowAllForbiddenGPIs()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            m_ForbiddenGPI[i].Burrow();
        }
    }

    private void UnBurrowAllForbiddenGPIs()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            m_ForbiddenGPI[i].UnBurrow();
        }
    }

    /// <summary>
    /// The aWaveType argument is not consulted; matching uses the battle count and the wave index
    /// only.
    /// </summary>
    private void OnWaveSpawnBegin(EWaveType aWaveType, int aWaveIndex)
    {
        for (int i=0; i < m_ForbiddenGPIDynamic.Count; ++i)
        {
            // Matches when the entry's battle index equals FightDoneCount minus one and the wave
            // index equals aWaveIndex. For example, FightDoneCount 3 and wave 1 activate entries
            // with m_BattleIndex 2 and m_WaveIndex 1.
            if (m_ForbiddenGPIDynamic[i].m_TriggerType == ForbiddenGPIDynamicInfo.TriggerType.EnemyWave && EnemySpawnManager.Instance.FightDoneCount - 1 == m_ForbiddenGPIDynamic[i].m_BattleIndex && m_ForbiddenGPIDynamic[i].m_WaveIndex == aWaveIndex)
            {
                ActivateForbiddenGPI(m_ForbiddenGPIDynamic[i].m_ForbiddenGPI);

                // RemoveAt shifts later entries down, so i is decremented to examine the entry
                // that moved into this slot. Otherwise two matches in a row would skip the second.
                m_ForbiddenGPIDynamic.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Public so a caller can report boss phases. Every BossPhase entry with this index is
    /// activated and consumed.
    /// </summary>
    public void OnBossPhaseChanged(int aBossPhaseIndex)
    {
        for (int i =0; i < m_ForbiddenGPIDynamic.Count; ++i)
        {
            if (m_ForbiddenGPIDynamic[i].m_TriggerType == ForbiddenGPIDynamicInfo.TriggerType.BossPhase 
               && m_ForbiddenGPIDynamic[i].m_BossPhaseIndex == aBossPhaseIndex)
            {
                ActivateForbiddenGPI(m_ForbiddenGPIDynamic[i].m_ForbiddenGPI);

                m_ForbiddenGPIDynamic.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Entries are matched by the sampler's name, not its reference. Every TriggerZone entry whose
    /// sampler shares the name of the one that fired is activated.
    /// </summary>
    private void OnCollisionStartDetailed(GameObject aCollider, GameObject aCollisionSampler)
    {
        for (int i =0; i < m_ForbiddenGPIDynamic.Count; ++i)
        {
            if (m_ForbiddenGPIDynamic[i].m_TriggerType == ForbiddenGPIDynamicInfo.TriggerType.TriggerZone  
               && m_ForbiddenGPIDynamic[i].m_CollisionSampler != null 
                && aCollisionSampler != null 
                 && m_ForbiddenGPIDynamic[i].m_CollisionSampler.name == aCollisionSampler.name)
            {
                ActivateForbiddenGPI(m_ForbiddenGPIDynamic[i].m_ForbiddenGPI);
                // The sampler's GameObject is destroyed once its GPI is shown, so that zone cannot
                // fire again.
                Destroy(m_ForbiddenGPIDynamic[i].m_CollisionSampler.gameObject);

                m_ForbiddenGPIDynamic.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Activation comes first because StartCoroutine on this manager animates the GPI's transform,
    /// and the smoke spawns at its spawn points.
    /// </summary>
    private void ActivateForbiddenGPI(ForbiddenGPI aForbiddenGPI)
    {
        aForbiddenGPI.gameObject.SetActive(true);

        SpawnSmokeFX(aForbiddenGPI);
        StartCoroutine(SpawnForbiddenGPI(aForbiddenGPI));
    }

    private void SpawnSmokeFX(ForbiddenGPI aForbiddenGPI)
    {
        for (int i = 0; i < aForbiddenGPI.m_SpawnPointFX.Count; ++i)
        {
            // 650 is a squared distance, so smoke plays only at spawn points within about 25.5
            // units of the combat camera. Null spawn points are skipped.
            if (aForbiddenGPI.m_SpawnPointFX[i] != null && (CombatManager.Instance.GetCamera.transform.position - aForbiddenGPI.m_SpawnPointFX[i].position).sqrMagnitude < 650.0f )
            {
                FXManager.Instance.PlayFX(EFX.SMOKE_APPEAR, aForbiddenGPI.m_SpawnPointFX[i].position);
            }
        }
    }
    
    /// <summary>
    /// Raises the GPI from 1 unit below its current position back to that position over 1 second,
    /// driven by Time.deltaTime.
    /// </summary>
    private IEnumerator SpawnForbiddenGPI(ForbiddenGPI aForbiddenGPI)
    {
        float timer = 0.0f;
        float spawnTime = 1.0f;
        // The target is captured at start, so the GPI must already stand at its final spot when
        // this begins.
        Vector3 originalposition = aForbiddenGPI.transform.position;
        Vector3 undergroundPosition = new Vector3(originalposition.x, originalposition.y - 1.0f, originalposition.z);
        while (timer < spawnTime)
        {
            // percent is taken before the timer advances, so the first frame places the GPI fully
            // underground. With 0.25 s frames the fractions are 0, 0.25, 0.5 and 0.75, and the
            // snap below sets the final position.
            float percent = timer / spawnTime;
            timer += Time.deltaTime;

            aForbiddenGPI.transform.position = Vector3.Lerp(undergroundPosition, originalposition, percent);

            yield return null;
        }

        aForbiddenGPI.transform.position = originalposition;
    }

    /// <summary>
    /// Disposes each GPI's m_DataRData, the counterpart of LoadForbiddenData.
    /// </summary>
    public void UnloadForbiddenData()
    {
        for (int i = 0; i < m_ForbiddenGPI.Count; ++i)
        {
            m_ForbiddenGPI[i].m_DataRData.Dispose();
        }
    }

    /// <summary>
    /// All three removals are guarded only by EnemySpawnManager.IsInstantiated;
    /// ComboPowerManager.Instance is accessed inside that same check.
    /// </summary>
    protected void OnDestroy()
    {
        if (EnemySpawnManager.IsInstantiated)
        {
            EnemySpawnManager.Instance.OnWaveSpawnBegin -= OnWaveSpawnBegin;

            ComboPowerManager.Instance.OnGroudPunched -= BurrowAllForbiddenGPIs;
            ComboPowerManager.Instance.OnComboPowerFinished -= UnBurrowAllForbiddenGPIs;

        }
    }
}

/// <summary>
/// Inspector-configured trigger for one dynamic GPI. Which index fields are read depends on
/// m_TriggerType: battle and wave for EnemyWave, m_BossPhaseIndex for BossPhase, and
/// m_CollisionSampler for TriggerZone.
/// </summary>
[System.Serializable]
public class ForbiddenGPIDynamicInfo
{
    public ForbiddenGPI m_ForbiddenGPI;
    public enum TriggerType
    {
        EnemyWave,
        BossPhase,
        TriggerZone
    };
    public TriggerType m_TriggerType = TriggerType.EnemyWave;
    public int m_BattleIndex = 0;
    public int m_WaveIndex = 0;

    public CollisionSampler m_CollisionSampler;

    public int m_BossPhaseIndex = 0;

}
