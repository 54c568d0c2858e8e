/*
 * Conjuration that moves itself to the current combat zone centre, or to a point at the screen
 * centre 100 units from the camera when there is no zone. It plays summon FX and sound there and
 * spawns four squirebot FX facing four directions. It applies confusion to every targetable enemy
 * and, after m_MechCastingDuration, asks every bot to dismiss. Each dismissal callback unhooks and
 * pools that bot's FX and drops it from the list. ManagePhaseDone stops the coroutine, dismisses
 * and unhooks the remaining bots, and on cancel releases the confusion by its id.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SquirebotConjuration : ComboPowerConjuration
{
    private const string SQUIREBOT_CONFUSION_CC = "SQUIREBOT_CONFUSION_CC";
    private SquirebotConjurationData m_TypedData;
    /// <summary>
    /// Each entry pairs a bot's FX with its dupe, so a dismissal can pool the right FX.
    /// </summary>
    private List<BotStuff> m_Squirebots = new List<BotStuff>();
    private List<CharacterController> m_ConfusedEnemies = new List<CharacterController>();

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as SquirebotConjurationData;

        CombatZone currentZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // A viewport ratio of (0.5, 0.5) is the screen centre, taken 100 units from the camera.
        transform.position = currentZone != null ? currentZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(.5f, .5f), 100f);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ConjurationAppear_SFX, 1f, 0f);
        // A static field, so the footstep sound is shared by every SquirebotDupe.
        SquirebotDupe.FOOT_STEP_SFX = m_TypedData.m_SquirebotFootsteps_SFX;
        // The summon FX lives for duration plus fadeout, 2 s with defaults, and starts fading at
        // duration.
        PlayComboFX(m_TypedData.m_SummonFX, transform.position, Vector3.zero, m_TypedData.m_SummonDuration + m_TypedData.m_SummonFadeoutDuration, m_TypedData.m_SummonDuration);

        // Four positions around the centre; each bot faces along its position minus the centre.
        Vector3[] withinCircle = CombatEnemyUtil.GetPositionInCircleSlices(transform.position, 4, 10f, 10f, 0f, true);
        m_Squirebots.Add(SpawnBot(transform.position, withinCircle[0] - transform.position));
        m_Squirebots.Add(SpawnBot(transform.position, withinCircle[1] - transform.position));
        m_Squirebots.Add(SpawnBot(transform.position, withinCircle[2] - transform.position));
        m_Squirebots.Add(SpawnBot(transform.position, withinCircle[3] - transform.position));

        ConfuseThemAll();
        StartCoroutine("Fadeout");
    }

    private void ConfuseThemAll()
    {
        CrowdControlledInfo fearCCInfo = new CrowdControlledInfo(SQUIREBOT_CONFUSION_CC, typeof(ConfusedBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[]{ m_TypedData.m_ConfusionDuration, EFX.CONFUSED_ICON });
        FunctionUtil.uForEach<CharacterController>(CombatEnemyUtil.GetTargetableEnemyList(), delegate(CharacterController aCharacter)
        {
            // Every enemy is recorded for release whatever GetCrowdControlled returns.
            aCharacter.GetCrowdControlled(new CrowdControlledInfo(fearCCInfo));
            m_ConfusedEnemies.Add(aCharacter);
        });
    }

    private BotStuff SpawnBot(Vector3 aPosition, Vector3 aLookAt)
    {
        BotStuff stuff = new BotStuff();
        // The bot FX lives for casting duration plus fadeout, 5 s with defaults, and -1 is passed
        // as the fade time.
        stuff.m_FX = PlayComboFX(m_TypedData.m_SquireFX, aPosition, aLookAt, m_TypedData.m_MechCastingDuration + m_TypedData.m_MechCastingFadeoutDuration, -1f);
        stuff.m_Dupe = stuff.m_FX.GetComponent<FXReference>().GetSpecificScript(0) as SquirebotDupe;
        stuff.m_Dupe.m_Transform = stuff.m_FX.transform;
        stuff.m_Dupe.m_Params = m_TypedData.m_SquirebotParams;
        stuff.m_Dupe.OnBotDismissed += OnBotDismissed;
        return stuff;
    }

    private void OnBotDismissed(SquirebotDupe aBot)
    {
        // The list entry is found by matching the dismissed dupe.
        int index = m_Squirebots.FindIndex(a => a.m_Dupe == aBot);
        m_Squirebots[index].m_Dupe.OnBotDismissed -= OnBotDismissed;
        m_Squirebots[index].m_Dupe.m_Transform = null;
        m_Squirebots[index].m_FX.AddToPool();
        m_Squirebots.RemoveAt(index);
    }

    private IEnumerator Fadeout()
    {
        // 4 s with defaults before the bots are told to leave.
        yield return new WaitForSeconds(m_TypedData.m_MechCastingDuration);
        FunctionUtil.uForEach<BotStuff>(m_Squirebots, delegate(BotStuff aBot)
        {
            aBot.m_Dupe.Dismiss();
        });
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stops Fadeout, so it cannot dismiss bots after the phase has ended.
        base.StopAllCoroutines();
        // The remaining bots are dismissed and detached from this conjuration, then the list is
        // cleared.
        FunctionUtil.uForEach<BotStuff>(m_Squirebots, delegate(BotStuff aBotStuff)
        {
            aBotStuff.m_Dupe.Dismiss();
            aBotStuff.m_Dupe.OnBotDismissed -= OnBotDismissed;
            aBotStuff.m_Dupe.m_Transform = null;
        });
        m_Squirebots.Clear();
        if (aIsPhaseCanceled)
        {
            FunctionUtil.uForEach<CharacterController>(m_ConfusedEnemies, delegate(CharacterController aCharacter)
            {
                aCharacter.ReleaseCrowdControl(SQUIREBOT_CONFUSION_CC);
            });
            m_ConfusedEnemies.Clear();
        }
    }

    /// <summary>
    /// Holder pairing a spawned FX with the dupe script found on it.
    /// </summary>
    private class BotStuff
    {
        public PlayingFX m_FX;
        public SquirebotDupe m_Dupe;
    }
}
