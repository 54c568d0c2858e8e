using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Runs an arena mission's fight: the current zone's waves one after the other as rounds, each once the
/// previous one is cleared and its result shown (ArenaRoundResult screen), then ends the fight with the battle's
/// result; holds the arena camera placements (regular and 4:3 screens).
/// </summary>
public class ArenaCombatController : MonoSingleton<ArenaCombatController>
{
    public Transform m_RegularCam;
    public Transform m_4_3Cam;

    private int m_CurrentRound;
    private bool m_IsRoundResultShown;

    public void StartArenaBattle()
    {
        StopAllCoroutines();
        StartCoroutine(RunArenaBattle());
    }

    private IEnumerator RunArenaBattle()
    {
        EnemySpawnManager lSpawnManager = MonoSingleton<EnemySpawnManager>.Instance;
        CombatZone lZone = lSpawnManager.GetCurrentCombatZone();
        List<EnemyWave> lWaves = lSpawnManager.GetWaveListForTile(MonoSingleton<CombatManager>.Instance.GetCombatZoneIndex(lZone));
        if (lWaves == null)
        {
            yield break;
        }
        // The round result screen is loaded with the fight only for the ARENA battle type (CombatLoader).
        if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ArenaRoundResult].m_Screen) == null)
        {
            Coroutine<UIScreen> lRoundResultLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ArenaRoundResult);
            yield return lRoundResultLoad.coroutine;
            lRoundResultLoad.Value.gameObject.SetActive(false);
        }
        m_CurrentRound = 0;
        foreach (EnemyWave lWave in lWaves)
        {
            m_CurrentRound++;
            BattleIntro lIntro = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatIntro].m_Screen) as BattleIntro;
            lIntro.PlayFightInArena(m_CurrentRound);
            foreach (EnemySpawnData lSpawn in lWave.EnemyInfo)
            {
                if (lSpawn.Enemy == EEnemy.NONE)
                {
                    continue;
                }
                Vector3 lPos = lSpawn.SpawnPointToUse >= 0 && lSpawn.SpawnPointToUse < lZone.m_SpawnPoints.Count
                    ? lZone.m_SpawnPoints[lSpawn.SpawnPointToUse].transform.position : lZone.GetRandomPosInZone();
                lSpawnManager.CreateEnemy(lSpawn.Enemy, lPos);
                if (lWave.DelayBetweenSpawn > 0f)
                {
                    yield return new WaitForSeconds(lWave.DelayBetweenSpawn);
                }
            }
            while (CombatEnemyUtil.GetEnemyCount() > 0)
            {
                yield return null;
            }
            BattleIntro lRoundResult = ShowRoundResult();
            lRoundResult.PlayArenaRoundEndingText(true, m_CurrentRound, false);
            yield return StartCoroutine(WaitRoundResult(lRoundResult));
        }
        yield return StartCoroutine(EndArenaBattle());
    }

    private BattleIntro ShowRoundResult()
    {
        BattleIntro lRoundResult = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ArenaRoundResult].m_Screen) as BattleIntro;
        m_IsRoundResultShown = false;
        lRoundResult.RoundResultAnimation = OnRoundResultAnimation;
        return lRoundResult;
    }

    private void OnRoundResultAnimation()
    {
        m_IsRoundResultShown = true;
    }

    private IEnumerator WaitRoundResult(BattleIntro aRoundResult)
    {
        while (!m_IsRoundResultShown)
        {
            yield return null;
        }
        aRoundResult.RoundResultAnimation = null;
        aRoundResult.gameObject.SetActive(false);
    }

    /// <summary>
    /// Once every round is won: shows the battle's winner, records the win for the weekly event (ArenaManager) and
    /// leaves the fight.
    /// </summary>
    private IEnumerator EndArenaBattle()
    {
        BattleIntro lRoundResult = ShowRoundResult();
        lRoundResult.PlayArenaBattleEndingText(true);
        yield return StartCoroutine(WaitRoundResult(lRoundResult));

        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = false;
        MonoSingleton<ProgressionManager>.Instance.ArenaProgression.SetBattleResult(true);
        MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.WorldMap);
    }
}
