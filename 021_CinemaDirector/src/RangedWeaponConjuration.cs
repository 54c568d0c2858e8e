/*
 * Conjures a targeting sequence that fears enemies near a point derived from the combat camera.
 * InitialisePhase places the object, plays the appear sound, builds the fear zone and starts two
 * coroutines that run side by side. QuickTargetSequence marks targets and refreshes the zone, and
 * FinalTargetSequence plays the final FX after a delay. ManagePhaseDone stops both and releases
 * the fear only when the phase is canceled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BelmeZa;

public class RangedWeaponConjuration : ComboPowerConjuration
{
    private const string RANGEDWEAPON_FEAR_CC = "RANGEDWEAPON_FEAR_CC";

    private RangedWeaponConjurationData m_TypedData;
    private TargetHelper m_FearZone;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as RangedWeaponConjurationData;
        // The position comes from CombatEnemyUtil.GetWorldPositionByRatio with the camera, ratio
        // (0.5, 0.5) and 100.
        transform.position = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ConjurationAppear_SFX);
        m_FearZone = SetupFearZone();
        StartCoroutine("QuickTargetSequence");
        StartCoroutine("FinalTargetSequence");
    }

    IEnumerator QuickTargetSequence()
    {
        List<CharacterController> doneTarget = new List<CharacterController>();

        for (int i = 0; i < m_TypedData.m_QuickTargetAmount; i++)
        {
            // Each pass picks one enemy within m_FearRadius. The fallback aim is a random offset
            // from this object's position, flattened to y 0.
            CharacterController target = FunctionUtil.uGetOne(CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_FearRadius));
            Vector3 aimPosition = FunctionUtil.uSetY(FunctionUtil.uAddRandomOffset(transform.position, m_TypedData.m_FearRadius), 0);

            // An enemy marked in an earlier pass is not used again, and that pass aims at the
            // random point instead.
            if (target != null && !doneTarget.Contains(target))
            {
                aimPosition = target.Position;
                doneTarget.Add(target);
            }

            PlayComboFX(m_TypedData.m_QuickTargetFX, aimPosition, Vector3.zero, m_TypedData.m_QuickTargetDuration + m_TypedData.m_QuickTargetFadeoutDuration, m_TypedData.m_QuickTargetDuration);

            // The zone is refreshed only here, once per pass. With the defaults of 3 passes 0.25 s
            // apart, refreshes happen at about 0, 0.25 and 0.5 s after the start.
            m_FearZone.UpdateTargets();
            yield return new WaitForSeconds(m_TypedData.m_DelayBetweenQuickTarget);
        }

        yield break;
    }

    IEnumerator FinalTargetSequence()
    {
        // Runs alongside the quick targets. With the defaults, the merge sound and final FX come
        // at 1 s, after the last quick target at 0.5 s.
        yield return new WaitForSeconds(m_TypedData.m_DelayBeforeFinalTarget);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ConjurationMerge_SFX);
        PlayComboFX(m_TypedData.m_FinalTargetFX, transform.position, Vector3.zero, m_TypedData.m_FinalTargetDuration + m_TypedData.m_FinalTargetFadeoutDuration, m_TypedData.m_FinalTargetDuration);

        yield break;
    }

    private TargetHelper SetupFearZone()
    {
        // Template for the fear crowd control, carrying m_FearDuration and the confused icon as
        // arguments.
        CrowdControlledInfo fearCCInfo = new CrowdControlledInfo(RANGEDWEAPON_FEAR_CC, typeof(ConfusedBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[] { m_TypedData.m_FearDuration, EFX.CONFUSED_ICON });
        // Enemies the zone adds each get a new crowd control built from the template. Removed
        // enemies are released by RANGEDWEAPON_FEAR_CC. The refresh rule returns the enemies
        // within m_FearRadius of this object.
        TargetHelper helper = new TargetHelper()
        {
            OnCharacterAdded = (aCharacter) => { aCharacter.GetCrowdControlled(new CrowdControlledInfo(fearCCInfo)); },
            OnCharacterRemoved = (aCharacter) => { aCharacter.ReleaseCrowdControl(RANGEDWEAPON_FEAR_CC); },
            RefreshTargetRule = () => { return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_FearRadius); }
        };

        return helper;
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopAllCoroutines();

        // Fear is cleared only on cancel. After a normal end, feared enemies keep the effect and
        // the zone is never refreshed again.
        if (aIsPhaseCanceled && m_FearZone != null)
        {
            m_FearZone.ClearTargets();
            m_FearZone = null;
        }
    }
}
