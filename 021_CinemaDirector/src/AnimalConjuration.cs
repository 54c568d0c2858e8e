/*
 * Conjuration phase of the animal combo power. Initialisation builds flee parameters, places an
 * AoE FX a fixed distance in front of the mech, attaches a casting glow to the caster and starts a
 * coroutine. That coroutine plays the appear sound, waits m_AnimalStartSpawnDelay, spawns the
 * animal FX at the AoE position and puts every targetable enemy into a flee crowd control. The
 * conjuration-done event reports the AoE transform, and ManagePhaseDone stops the coroutine by
 * name.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalConjuration : ComboPowerConjuration
{
    private const string FEAR_ID = "ANIMALCONJURATION_Scared";

    private AnimalConjurationData mData;
	
    private Transform mImpactArea; 

    private FleeParams mFearParams;

	private WaitForSeconds mWaitForAnimalStart;

    #region Init
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        mData = aPhaseData as AnimalConjurationData;

		// Fear Params
        mFearParams = new FleeParams
        {
            m_CasterGO = m_Caster.gameObject,
            m_Duration = mData.m_FearDuration,
            m_FleeRange = mData.m_FearRadius,
            m_TrailFX = null,
            m_TrailParent = null,
            m_TrailColors = null,
            m_Icon = EFX.FEAR_ICON,
            m_PoolName = "Power"
        };

		mWaitForAnimalStart = new WaitForSeconds(mData.m_AnimalStartSpawnDelay);
		// The point starts at the mech visual's position but runs along the caster's forward; for
		// example, m_ImpactDistFromMech 3.5 puts it 3.5 units ahead.
		Vector3 impactAreaPos = m_Caster.MechVisualReference.transform.position + (m_Caster.transform.forward * mData.m_ImpactDistFromMech);
		PlayingFX aoeFX = PlayComboFX(mData.m_AoeFX, impactAreaPos, Vector3.zero, m_Duration, m_Duration - 1f);
		mImpactArea = aoeFX.transform;

		AddMechCastingFX();
        StartCoroutine("LetTheWolvesOut");
    }
    #endregion

    #region Mech Spawn in
	private void AddMechCastingFX()
	{
		PlayingFX fxRef = FXManager.Instance.PlayFX(mData.m_MechGlowFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", m_Duration - 1f);
		fxRef.SetFxColor(mData.mCastingColours);
		fxRef.transform.SetParent(m_Caster.transform);
	}

    private IEnumerator LetTheWolvesOut()
    {
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX, 1, 0);
		// If ManagePhaseDone stops the coroutine during this wait, neither the animal FX nor the
		// fear is applied.
		yield return mWaitForAnimalStart;

		PlayComboFX(mData.m_AnimalFX, mImpactArea.position, Vector3.zero, mData.m_AnimalTimeAppear, -1);
        ApplyFearToAllEnemies();
    }
    #endregion

    #region Fear Effect

    private void ApplyFearToAllEnemies()
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        if (enemies != null)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                AddFearEffect(enemies[i]);
            }

            enemies.Clear();
            enemies = null;
        }
    }

    private void AddFearEffect(CharacterController aEnemy)
    {
        // Each enemy is passed mFearParams under FEAR_ID with FEARED priority.
        aEnemy.GetCrowdControlled(new CrowdControlledInfo(FEAR_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[] { mFearParams }));
    }
    #endregion

    #region Close down Code

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(mImpactArea, this);
    }

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopCoroutine("LetTheWolvesOut");
	}
    #endregion
}
