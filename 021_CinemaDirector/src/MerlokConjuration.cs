/*
 * Sets a conjuration at the combat zone centre that, after a delay, drags targetable enemies
 * toward it every frame and confuses them once. InitialisePhase positions it, plays the appear
 * sound, the FX and the loop, and starts the delayed StartEffect. StartEffect launches the endless
 * pull coroutine and the single confuse pass. Two lists track which enemies were confused or
 * pulled, and both are cleared when the phase ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MerlokConjuration : ComboPowerConjuration
{
    /// <summary>
    /// This identifier is passed in the crowd-control info for every enemy this conjuration
    /// confuses.
    /// </summary>
    private const string CONFUSED_ID = "MerlokConjurationConfused";

    private MerlokConjurationData m_TypedData;
    private List<CharacterController> m_EnemyConfusedList;
    private List<CharacterController> m_EnnemiesAlreadyPulled;
    private AudioObject m_LoopSfx;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        CombatZone zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

        // This position is the pull centre used by StartAttraction and the transform handed out by
        // CallConjurationDoneEvent.
        transform.position = zone != null ? zone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f,0.5f), 100f);
        m_TypedData = aPhaseData as MerlokConjurationData;
        m_EnemyConfusedList = new List<CharacterController>();
        m_EnnemiesAlreadyPulled = new List<CharacterController>();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1f, 0f);
        PlayingFX az = PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime+3f, m_RemainingTime);
		az.transform.LookAt(UnityEngine.Camera.main.transform);
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
        // The coroutine is started here, so m_DelayBeforeAnimation counts from initialisation.
        StartCoroutine(StartEffect());
    }

    IEnumerator StartEffect()
    {
        yield return new WaitForSeconds(m_TypedData.m_DelayBeforeAnimation);
        // The pull starts just before the confuse pass, both after m_DelayBeforeAnimation (2 s by
        // default).
        StartCoroutine(StartAttraction());
        ConfuseAllEnemy();
    }

    private IEnumerator StartAttraction()
    {
        // The loop has no exit of its own; the enemy list is fetched fresh each frame, so enemies
        // that become targetable later are pulled too.
        while (true)
        {
            List<CharacterController> m_EnnemiesInRange = CombatEnemyUtil.GetTargetableEnemyList();
            for (int i = 0; i < m_EnnemiesInRange.Count; i++)
            {
                CharacterController enemy = m_EnnemiesInRange[i];

                // Enemies immune to crowd control are neither pulled here nor confused in
                // ConfuseAllEnemy.
                if (enemy.IsImmuneToCrowdControl)
                {
                    continue;
                }

                // Moves by m_ForcePull world units per second, stopping at the centre.
                enemy.transform.position = Vector3.MoveTowards(enemy.transform.position, transform.position, m_TypedData.m_ForcePull * Time.deltaTime);

                if (!m_EnnemiesAlreadyPulled.Contains(enemy))
                {
                    m_EnnemiesAlreadyPulled.Add(enemy);
                }
            }

            yield return null;
        }
    }

    private void ConfuseAllEnemy()
    {
        // ToArray iterates a snapshot, and this pass runs once, so enemies that appear later are
        // not confused. The caster check and m_EnemyConfusedList stop any enemy from being
        // confused twice.
        foreach (CharacterController enemy in CombatEnemyUtil.GetTargetableEnemyList().ToArray())
        {
            if (enemy != null && enemy != m_Caster && !enemy.IsImmuneToCrowdControl && !m_EnemyConfusedList.Contains(enemy))
            {
                AddConfuseEffect(enemy);
                m_EnemyConfusedList.Add(enemy);
            }
        }
    }

    private void AddConfuseEffect(CharacterController a_Enemy)
    {
        // The duration is PowerUtil.GetDuration of m_ConfuseDuration (5 s by default) with the
        // power colour, at the lowest crowd-control priority.
        a_Enemy.GetCrowdControlled(new CrowdControlledInfo(CONFUSED_ID, 
            typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, 
            m_PowerData.PowerColor, PowerUtil.GetDuration(m_TypedData.m_ConfuseDuration, m_PowerData.PowerColor), EFX.CONFUSED_ICON));
    }

    protected override void CallConjurationDoneEvent()
    {
        // This passes its own transform, which sits at the centre set in InitialisePhase.
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // On cancel the loop stops at once, otherwise it fades over 0.5 s; both tracking lists are
        // then emptied.
        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop(aIsPhaseCanceled ? 0f : 0.5f);
            m_LoopSfx = null;
        }

        m_EnemyConfusedList.Clear();
        m_EnnemiesAlreadyPulled.Clear();
    }
}

public class MerlokConjurationData : ConjurationPhaseData
{
    public DraggedBehavior.Params m_DragParameters;

    [Header("Vfx")]
    public RData m_ActivateFx;

    [Header("Sfx")]
    public string m_AppearSfx = "MerlokAppear_SFX";
    public string m_LoopSfx = "MerlokLoop_SFX";

    [Header("Effect")]
    public float m_ConfuseDuration = 5f;
    /// <summary>
    /// Pull speed is in world units per second, scaled by Time.deltaTime in StartAttraction.
    /// </summary>
    public float m_ForcePull = 1f;
    public float m_DelayBeforeAnimation = 2f;
}
