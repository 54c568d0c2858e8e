/*
 * Centers the conjuration at the combat zone or at a camera-derived point, and plays its sound. It
 * adds casting FX on the caster, activation FX, and an explosion after a short wait. A target
 * helper applies a drag crowd control toward this transform to every targetable enemy. The helper
 * refreshes on each CoroutineUpdate, adding and releasing the effect as enemies join or leave the
 * list. m_EnemyList mirrors the current targets so ManagePhaseDone can release them all.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System.Collections;

public class FistConjuration : ComboPowerConjuration
{
    private const string PULL_CC = "FIST_CONJURATION_PULL";

    private FistConjurationData m_TypedData;
    private CrowdControlledInfo m_PullCCInfo;
    
	private TargetHelper m_TargetHelper;
    
    List<CharacterController> m_EnemyList;
    public FistConjuration() { }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as FistConjurationData;


        var currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        transform.position = currentCombatZone != null 
                                ? currentCombatZone.m_Center.position
                                : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100.0f);

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
        m_EnemyList = new List<CharacterController>();

        SetupPullZone();
		AddCastingFx();
        AddActivateFx();
    }

    private void AddCastingFx()
    {
        // The casting FX is parented to the caster's visual while keeping its world position, so
        // it moves with the caster.
        PlayingFX casting = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + 3f, m_RemainingTime);
        casting.transform.SetParent(m_Caster.VisualTransform, true);
        casting.SetFxColor(m_TypedData.m_CastingFxColorList);
    }

    private void AddActivateFx()
    {
        PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime + 3.0f, m_RemainingTime);
        // Restarting by name leaves only one pending explosion if AddActivateFx runs again.
        StopCoroutine("WaitActivateFx");
        StartCoroutine("WaitActivateFx");
    }

    IEnumerator WaitActivateFx()
    {
        // The explosion plays after the activation wait; the default is 0.4 seconds.
        var time = m_TypedData.m_ActivateFxWait;

        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        PlayComboFX(m_TypedData.m_ExplosionFx, transform.position, Vector3.zero, m_RemainingTime + 3.0f, m_RemainingTime);
    }
    
    protected override void CoroutineUpdate()
    {
        base.CoroutineUpdate();

        // The helper is null before setup and after DeleteTargetHelper, so refreshes stop once the
        // phase is done.
        if(m_TargetHelper != null)
            m_TargetHelper.UpdateTargets();
    }

    private void SetupPullZone()
    {
        // The info is built once per instance. Its drag source is this transform, and its
        // remaining-time callback reads m_RemainingTime live, so the drag sees the conjuration's
        // current time left.
        if (m_PullCCInfo == null)
        {
            m_PullCCInfo = new CrowdControlledInfo(PULL_CC, typeof(DraggedBehavior), ECrowdControlPriority.MAGNETIZED, m_PowerData.PowerColor, new object[] { new DraggedBehavior.Params(m_TypedData.m_DragParameters) { m_DragSource = transform, GetDragRemainingTime = GetDragRemainingTime } });
        }

        m_TargetHelper = new TargetHelper
        {
            OnCharacterAdded = OnCharacterAdded,
            OnCharacterRemoved = OnCharacterRemoved,
            RefreshTargetRule = RefreshTargetRule,
        };
    }

    private void DeleteTargetHelper()
    {
        if(m_TargetHelper != null)
        {
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }

    }

    private void OnCharacterAdded(CharacterController aCharacter)
    {
        // Each character gets its own copy of the shared info, and is tracked for the release in
        // ManagePhaseDone.
        aCharacter.GetCrowdControlled(new CrowdControlledInfo(m_PullCCInfo)); 
        m_EnemyList.Add(aCharacter);
    }
    
    private void OnCharacterRemoved(CharacterController aCharacter)
    {
        aCharacter.ReleaseCrowdControl(PULL_CC);
        m_EnemyList.Remove(aCharacter);
    }

    private List<CharacterController> RefreshTargetRule()
    {
        // The rule has no radius: every targetable enemy is pulled, wherever it is.
        return CombatEnemyUtil.GetTargetableEnemyList();
    }

    private float GetDragRemainingTime()
    {
        return m_RemainingTime;
    }

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(this.transform, this);
	}
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("WaitActivateFx");

        if (m_EnemyList != null)
        {
            // The count is read once into i; the loop releases each tracked enemy before the list
            // is cleared.
            for (int i = m_EnemyList.Count, e = 0; e < i; e++)
            {
                m_EnemyList[e].ReleaseCrowdControl(PULL_CC);
            }

            m_EnemyList.Clear();
            m_EnemyList = null;
        }

        // The helper's callbacks are nulled before ClearTargets, and the drag was already released
        // through m_EnemyList above.
        DeleteTargetHelper();
    }
}
