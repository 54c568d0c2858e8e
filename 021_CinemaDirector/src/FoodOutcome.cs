/*
 * Buffs and heals the caster and scatters produce around them. InitialisePhase prepares two heal
 * data sets: a regular heal over time scaled by power colour, and a one-off heal that is handed to
 * each produce. ActivateEffects adds a glow, raises the caster's dealt-damage multiplier, applies
 * the heal status with its effect, starts spawning produce, and plays a loop sound. Each produce
 * effect is placed at a random spot around the caster, pulled into the arena, given a random mesh,
 * and initialised with the pickup heal. ManagePhaseDone stops spawning, ends the caster's status
 * effects, undoes the multiplier, and stops the sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FoodOutcome : ComboPowerOutcome
{
	private const float VEGE_DESPAWN_TIME = 1f; 
	/// <summary>
	/// Random.Range with ints excludes the maximum, so the index is 0 to 3. m_VegeSelection needs
	/// at least four meshes.
	/// </summary>
	private const int MIN_VEGE_INDEX = 0;
	private const int MAX_VEGE_INDEX = 4;	

	private FoodOutcomeData mData;
	private HealEffectData mRegularHealData;
	private HealEffectData mBoostHealData;
	private GenericPowerData mPowerData;
	/// <summary>
	/// Records whether the multiplier was applied, so ManagePhaseDone subtracts it only once.
	/// </summary>
	private bool mAPBoostApplied = false;

	private AudioObject m_LoopySound = null;

	private const string FOOD_GROW_SFX = "FoodOutcomeAppear_SFX";
	private const string LOOP_SFX = "FoodOutcomeLoop_SFX";

	public FoodOutcome()
	{
	}

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as FoodOutcomeData;
		mPowerData = aPowerData;

		mRegularHealData = new HealEffectData(PowerUtil.GetEffect(mData.m_HPRegen, mPowerData.PowerColor), mData.m_HPRegenTickDelay, 0f)
		{
			m_Caster = m_Caster,
			m_Duration = m_Duration,
			m_StatusClass = typeof(HealEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement
		};

		// Passed to every produce through FoodOutcomeProduce.Init.
		mBoostHealData = new HealEffectData(mData.m_OnPickUpHPBoost);
	}

	public override void ActivateEffects()
	{
		AddGlowFX();
		StartHPRegenAndAPBoost();
		StartCoroutine("SpawnVegesAtRandomLocations");

		m_LoopySound = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_Caster.transform, 1f, m_Duration - 1f);
		
		if(m_LoopySound != null)
		{
			// Clearing the reference when playback ends keeps ManagePhaseDone from stopping a
			// finished sound.
			m_LoopySound.SetPlayingCompleteCallback( delegate(IAudioObject aAudioObject){ m_LoopySound = null;} );
		}
	}

	void AddGlowFX()
	{
		PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MechGlowFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", m_Duration - 1f);
		fx.transform.SetParent(m_Caster.transform);
	}

	private IEnumerator SpawnVegesAtRandomLocations()
	{
		// The first produce appears after m_OutcomeStart. With the defaults, four produce appear
		// at 2.0, 2.5, 3.0 and 3.5 seconds after activation.
		yield return new WaitForSeconds(mData.m_OutcomeStart);

		for (int i = 0; i < mData.m_NumOfVegesSpawned; i++)
		{
			Vector3 randLoc = CombatEnemyUtil.GetRandomPositionAround(m_Caster.transform, mData.m_MaxVegeSpawnDistance, mData.m_MinVegeSpawnDistance, 0.7f);
			PlayingFX vegeFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX( mData.m_VegeFX, randLoc, Vector3.zero, mData.m_VegeDuration, "Power", mData.m_VegeDuration - VEGE_DESPAWN_TIME);
			// Moves the effect to the nearest position inside the arena that fits its collider.
			vegeFX.transform.position = BelmeZa.MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject( vegeFX.Collider, vegeFX.transform.position, 0.0f );
			RandomizeDisplayedVege(vegeFX);
			// The spawned effect must carry a FoodOutcomeProduce component.
			FoodOutcomeProduce produce = vegeFX.GetComponent<FoodOutcomeProduce>();
			produce.Init( mData, mPowerData, mBoostHealData, mData.m_ProduceLifeTime);
			BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FOOD_GROW_SFX, vegeFX.transform);
			yield return new WaitForSeconds(mData.m_VegeSpawnDelay);
		}
	}

	private void RandomizeDisplayedVege(PlayingFX vege)
	{
		int randomizer = Random.Range(MIN_VEGE_INDEX, MAX_VEGE_INDEX);

		FXReference fXReference    = vege.GetComponentInChildren<FXReference>();

		ParticleSystemRenderer vegeItem01 = fXReference.GetSpecificChild(0).GetComponentInChildren<ParticleSystemRenderer>();
		// Both child particle renderers get the same mesh, so each produce shows a single kind.
		ParticleSystemRenderer vegeItem02 = fXReference.GetSpecificChild(1).GetComponentInChildren<ParticleSystemRenderer>();

		ChangeMesh(vegeItem01, randomizer);
		ChangeMesh(vegeItem02, randomizer);
	}

	private void ChangeMesh(ParticleSystemRenderer vegeItem, int randomizer)
	{
		// Forces mesh render mode so the assigned mesh is drawn.
		vegeItem.renderMode = ParticleSystemRenderMode.Mesh;

		// Assigns the mesh only when it differs, which avoids reassigning the same mesh.
		if(vegeItem.mesh != mData.m_VegeSelection[randomizer])
			vegeItem.mesh = mData.m_VegeSelection[randomizer];
	}

	private void StartHPRegenAndAPBoost()
	{
		// The same amount is subtracted in ManagePhaseDone.
		m_Caster.AddDealtDamageMultiplier(mData.m_APIncrease);
		mAPBoostApplied = true;

		HealEffect healEffect = m_Caster.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);
		healEffect.Init(mRegularHealData);
		
		// The heal effect lives for the whole phase. Its last argument is the regen tick delay.
		PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_HealFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", mData.m_HPRegenTickDelay);
		fx.transform.SetParent(m_Caster.transform);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopCoroutine("SpawnVegesAtRandomLocations");
		// This ends every status effect on the caster, not just the heal added here.
		m_Caster.EndAllStatusEffect();
		// This undoes the damage multiplier added in StartHPRegenAndAPBoost. It runs only if
		// the multiplier was added.
		if(mAPBoostApplied)
		{
			m_Caster.AddDealtDamageMultiplier(-mData.m_APIncrease);
			mAPBoostApplied = false;
		}

		if(m_LoopySound != null)
		{
			// Passes 0 on cancel and 1 on a normal end.
			m_LoopySound.Stop(aIsPhaseCanceled ? 0 : 1);
			m_LoopySound = null;
		}
	}
}
