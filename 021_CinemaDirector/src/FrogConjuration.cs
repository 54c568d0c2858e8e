/*
 * Conjuration phase that places a frog which pulls and stuns enemies with its tongue.
 * InitialisePhase picks a spawn point: either the combat zone center or a point ahead of the
 * caster's mech visual. It moves this object there, makes the caster's rigidbody kinematic, and
 * builds the pull and stun data. It then plays the frog FX and start sound and starts
 * UseTongueAttack. After the tongue delay, that coroutine plays the tongue FX and starts
 * RotateTongueAndGetEnemies. This applies both effects once, to the enemies chosen at that moment,
 * then spins the tongue until the coroutines are stopped. ManagePhaseDone stops them and makes the
 * caster's body non-kinematic again.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class FrogConjuration : ComboPowerConjuration
{
	FrogConjurationData mData;

	const float FROG_APPEAR_TIME = 0.2f;

	/// Sfx
	public const string START_SFX = "FrogConjurationAppear_SFX";
	public const string TONGUE_SFX = "FrogConjurationTongue_SFX";

	Rigidbody mBody;
	Transform mImpactZone;

	StatusEffectData mImmobilizeData;
	PullEffectData mPullEffectData;
	
	PlayingFX mFrog;
	PlayingFX mFrogTongue;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as FrogConjurationData;

		mImpactZone = transform;

		Transform lCombatZonePosition;
		// Any exception while reading the combat zone center, such as no current zone, falls back
		// to the caster's transform.
		try{
			lCombatZonePosition= MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center;
		}catch{
			lCombatZonePosition = m_Caster.transform;
		}
		
		// Outside center mode, the frog spawns m_FrogSpawnDistanceFromMech ahead of the mech
		// visual, 5 units by default.
		Vector3 lSpawnPosition = mData.m_SpawnFrogInCenter ? 
		
			lCombatZonePosition.position : 
			m_Caster.MechVisualController.transform.position + m_Caster.MechVisualController.transform.forward*mData.m_FrogSpawnDistanceFromMech;

		// This object's transform is mImpactZone, so moving it also sets the point reported
		// through ConjurationDone.
		Vector3 lOrigin = mImpactZone.position = lSpawnPosition;

		mBody = m_Caster.GetComponent<Rigidbody>();
		// The caster stays kinematic until ManagePhaseDone, whether or not the phase was canceled.
		mBody.isKinematic = true; 

		// The pull origin is fixed at the spawn point chosen above, and the pull lasts the phase
		// duration from the base class.
		mPullEffectData = new PullEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = m_Duration,
			m_PoolName = "Power",
			m_PowerColor = aPowerData.PowerColor,
			m_StatusClass = typeof(PullEffect),
			m_PowerElement = aPowerData.m_PowerElement,
			m_PullOrigin = lOrigin,
			m_PullAcc = mData.m_FrogTongueStrength
		};

		mImmobilizeData = new StatusEffectData()
		{
			m_Duration = mData.m_ImmobilityDuration,
			m_PowerColor = aPowerData.PowerColor,
			m_StatusClass = typeof(StunnedEffect),
			m_PowerElement = aPowerData.m_PowerElement
		};
		
		// fetch play fx, stop after some time.
		mFrog = PlayComboFX(mData.m_FrogStartFX, lOrigin, Vector3.zero, m_Duration + mData.m_FrogFadeTime, m_Duration);
		// play sfx

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(START_SFX, mFrog.transform);
		
		StartCoroutine("UseTongueAttack");
	}

	IEnumerator UseTongueAttack()
	{
		// The tongue starts only after m_TongueStartDelay seconds.
		yield return new WaitForSeconds(mData.m_TongueStartDelay);

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(TONGUE_SFX, mFrog.transform);
		// play tongue
		mFrogTongue = PlayComboFX(mData.m_FrogTongueFX, mFrog.transform.position, Vector3.zero, m_Duration, -1);
		// rotation and get list of gameobjects that hit collider.
		StartCoroutine("RotateTongueAndGetEnemies");
	}

	IEnumerator RotateTongueAndGetEnemies()
	{
		List<CharacterController> enemyList = null;
		// check if we want to specify a specific angle of rotation
		if (mData.m_TongueEffectAngle >= 355)
		{
			enemyList = CombatEnemyUtil.GetTargetableEnemyList();
		}
		else
		{
			enemyList = CombatEnemyUtil.GetEnemiesInCone(mFrog.transform, mData.m_TongueEffectAngle, mData.m_TongueEffectRange);
		}
		// go through and apply effects.
		if (enemyList != null)
		{
			for (int i = 0; i < enemyList.Count; i++)
			{
				ApplyEffectsOnEnemy(enemyList[i]);
			}
		}
		// rotation process
		float angle = 0;
		while (true)
		{
			angle += Time.deltaTime * mData.m_TongueRotationSpeed;
			mFrogTongue.transform.RotateAround(mFrog.transform.position, Vector3.up, angle);
			yield return new WaitForEndOfFrame();
		}
	}

	void ApplyEffectsOnEnemy(CharacterController enemy)
	{
		// base pull status
		PullEffect lPullEffect = enemy.AddStatusEffect<PullEffect>(mPullEffectData.m_PowerColor);
		// Each effect is initialised only when AddStatusEffect returns a live component.
		if (lPullEffect)
		{
			lPullEffect.Init(mPullEffectData);
		}
		// also stun
		StunnedEffect lImmoEffect = enemy.AddStatusEffect<StunnedEffect>(mImmobilizeData.m_PowerColor);
		if (lImmoEffect)
		{
			lImmoEffect.Init(mImmobilizeData);
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		// Reports this object's transform, which InitialisePhase moved to the frog's spawn point.
		ConjurationDone(mImpactZone, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();
		mBody.isKinematic = false;
	}
}
