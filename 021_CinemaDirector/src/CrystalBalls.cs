/*
 * Owns the set of crystal balls the power spawns. Init hides the electric lines and sparkles,
 * initializes each ball with shared taunt and blind lists, subscribes to its events, and starts
 * three coroutines. Flash reveals the lines after one second. TauntEnemyEffect taunts free enemies
 * toward their nearest ball every three seconds until all balls are gone. ExplodeAll starts the
 * countdown on any idle ball near the end of the duration. When a ball reports its explosion, the
 * power is forced done if all balls are inactive and no enemy remains blinded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CrystalBalls : MonoBehaviour
{
    // Fxs
    public GameObject m_ElectricLines;
    public GameObject m_Sparkles;

    // Power Data
    public List<CrystalBall> m_CrystalBalls;
    private CrystalBallsData m_PowerData;

    // Global Taunt List
    private List<CharacterController> m_GlobalTauntedEnemies;
    private List<CharacterController> m_GlobalBlindedEnemies;

    // Constants
    private const float WAIT_FLASH = 1f;
    private const float TAUNT_CHECK_FREQUENCE = 3f;

    private const string TAUNT_ID = "Taunt";

    // =================================================
    // Logic
    // =================================================

    public void Init(CrystalBallsData aPowerData, HitData aHitData)
    {
        m_PowerData = aPowerData;

        EnableChildren(false);
        InitCrystalBalls(aHitData);      

        StartCoroutine(Flash());
        StartCoroutine(TauntEnemyEffect());
        StartCoroutine(ExplodeAll());
    }

    private IEnumerator ExplodeAll()
    {
        // The wait leaves room for the flash delay, the countdown and half a second before the
        // duration ends. For example, a 10 second scaled duration with the default 2 second
        // trigger waits 10 - (1 + 2 + 0.5) = 6.5 seconds.
        yield return new WaitForSeconds(PowerUtil.GetDuration(m_PowerData.Duration, m_PowerData.GenericData.PowerColor) - (WAIT_FLASH + m_PowerData.m_TriggerDuration + 0.5f));

        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            // Balls already counting down are skipped so their countdown isn't started twice.
            if (!m_CrystalBalls[i].IsAutoDestructTriggered)
            {
                StartCoroutine(m_CrystalBalls[i].TriggerAutoDestruct());
            }
        }
    }

    private void InitCrystalBalls(HitData aHitData)
    {
        // New lists are created on each Init, and the same instances go to every ball, so any
        // ball's additions and removals are seen by all.
        m_GlobalTauntedEnemies = new List<CharacterController>();
        m_GlobalBlindedEnemies = new List<CharacterController>();

        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            m_CrystalBalls[i].gameObject.SetActive(true);
            m_CrystalBalls[i].Init(m_PowerData, m_GlobalTauntedEnemies, m_GlobalBlindedEnemies, aHitData);
            m_CrystalBalls[i].CheckForcePowerDone += CheckForcePowerDone;
            m_CrystalBalls[i].TriggerAutoDestructEvent += EnterAutoDestructMode;
        }
    }

    private void CheckForcePowerDone(CrystalBall aCrystalBall)
    {
        aCrystalBall.CheckForcePowerDone -= CheckForcePowerDone;
        // Checked only when a ball reports its explosion: every ball inactive plus an empty shared
        // blind list means nothing of the power remains in play.
        if (AllCrystallballsExplosed() && m_GlobalBlindedEnemies.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
        }
    }

    private void EnterAutoDestructMode()
    {
        // Any single ball entering auto-destruct recolors all balls, caching each ball's line
        // renderers on first use.
        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            if (m_CrystalBalls[i].LeftLineRenderer == null)
            {
                m_CrystalBalls[i].LeftLineRenderer = m_CrystalBalls[i].m_ElectricLineLeft.GetComponent<LineRenderer>();
            }

            if (m_CrystalBalls[i].RightLineRenderer == null)
            {
                m_CrystalBalls[i].RightLineRenderer = m_CrystalBalls[i].m_ElectricLineRight.GetComponent<LineRenderer>();
            }

            m_CrystalBalls[i].SetLineRenderersColors(true);
            m_CrystalBalls[i].SetSparkleColor(true);
        }
    }

    private void EnableChildren(bool aEnable)
    {
        m_ElectricLines.SetActive(aEnable);
        m_Sparkles.SetActive(aEnable);
    }

    private IEnumerator Flash()
    {
        yield return new WaitForSeconds(WAIT_FLASH);

        // The sound and the reveal come WAIT_FLASH, one second, after Init.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.Activate_SFX, gameObject.transform, WAIT_FLASH);
        EnableChildren(true);

        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            m_CrystalBalls[i].SetLineRenderersColors(false);
            m_CrystalBalls[i].SetSparkleColor(false);
        }
    }

    private IEnumerator TauntEnemyEffect()
    {
        // Runs one taunt pass immediately, then one every TAUNT_CHECK_FREQUENCE seconds, and stops
        // once every ball's object is inactive.
        while (!AllCrystallballsExplosed())
        {
            TauntEnemy();
            yield return new WaitForSeconds(TAUNT_CHECK_FREQUENCE);
        }
    }

    /// <summary>
    /// A ball counts as exploded when its game object is inactive, which CrystalBall.Explode
    /// causes; an empty ball list also yields true.
    /// </summary>
    private bool AllCrystallballsExplosed()
    {
        bool lAllExplosed = true;
        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            if (m_CrystalBalls[i].gameObject.activeSelf)
            {
                lAllExplosed = false;
                break;
            }
        }
        return lAllExplosed;
    }

    private void TauntEnemy()
    {
        List<CharacterController> lCharacterControllerList = CombatEnemyUtil.GetEnemyAliveListExcept(m_GlobalTauntedEnemies);
        if (lCharacterControllerList != null)
        {
            for (int i = 0; i < lCharacterControllerList.Count; i++)
            {
                // Enemies already taunted or still blinded by any ball are skipped, so each enemy
                // is tied to at most one ball at a time.
                if (lCharacterControllerList[i].IsTargetable() && !m_GlobalTauntedEnemies.Contains(lCharacterControllerList[i]) && !m_GlobalBlindedEnemies.Contains(lCharacterControllerList[i]))
                {
                    CrystalBall nearestCrystal = GetNearestTarget(lCharacterControllerList[i]);

                    if (nearestCrystal != null)
                    {
                        nearestCrystal.TauntedEnemies.Add(lCharacterControllerList[i]);
                        m_GlobalTauntedEnemies.Add(lCharacterControllerList[i]);

                        // The taunt points the enemy at the chosen ball's transform for the scaled
                        // power duration with BLIND priority. The enemy is recorded in both that
                        // ball's list and the shared list so the ball's explosion or the teardown
                        // can release it.
                        lCharacterControllerList[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.BLIND, m_PowerData.GenericData.PowerColor, 0f, PowerUtil.GetDuration(m_PowerData.Duration, m_PowerData.GenericData.PowerColor), nearestCrystal.transform));
                    }
                }
            }
        }
    }

    private CrystalBall GetNearestTarget(CharacterController aEnemy)
    {
        CrystalBall lClosestCrystalBall = null;
        float lMinDistance = float.MaxValue;

        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            // Only active balls inside the arena are candidates. Balls 3 and 5 units away yield
            // the 3 unit ball; with none eligible the result is null and the enemy stays untaunted
            // this pass.
            if (m_CrystalBalls[i].gameObject.activeSelf && MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(m_CrystalBalls[i].transform.position))
            {
                float lDist = Vector3.Distance(aEnemy.transform.position, m_CrystalBalls[i].transform.position);

                if (m_CrystalBalls[i] != null && lMinDistance > lDist)
                {
                    lClosestCrystalBall = m_CrystalBalls[i];
                    lMinDistance = Mathf.Min(lMinDistance, lDist);
                }
            }
        }

        return lClosestCrystalBall;
    }

    public void OnPowerDone()
    {
        // Stopping the coroutines first keeps a taunt pass or timed explosion from running on
        // lists that are about to be nulled.
        StopAllCoroutines();

        for (int i = 0; i < m_CrystalBalls.Count; i++)
        {
            // Unsubscribing before each ball's OnPowerDone keeps late ball events from reaching
            // this object.
            m_CrystalBalls[i].CheckForcePowerDone -= CheckForcePowerDone;
            m_CrystalBalls[i].TriggerAutoDestructEvent -= EnterAutoDestructMode;
            m_CrystalBalls[i].OnPowerDone();
        }

        // The interrupt and end calls are repeated for every enemy still in the shared lists, then
        // both lists are nulled, which the ball callbacks check for.
        if (m_GlobalTauntedEnemies != null)
        {
            for (int i = 0; i < m_GlobalTauntedEnemies.Count; i++)
            {
                TauntBehaviour lTauntBehaviour = m_GlobalTauntedEnemies[i].GetComponent<TauntBehaviour>();
                if (lTauntBehaviour != null)
                {
                    lTauntBehaviour.OnInterrupted();
                }
            }
            m_GlobalTauntedEnemies.Clear();
            m_GlobalTauntedEnemies = null;
        }

        if (m_GlobalBlindedEnemies != null)
        {
            for (int i = 0; i < m_GlobalBlindedEnemies.Count; i++)
            {
                BlindEffect lEffect = m_GlobalBlindedEnemies[i].GetComponent<BlindEffect>();
                if (lEffect != null)
                {
                    lEffect.EndEffect();
                }
            }
            m_GlobalBlindedEnemies.Clear();
            m_GlobalBlindedEnemies = null;
        }
    }
}
