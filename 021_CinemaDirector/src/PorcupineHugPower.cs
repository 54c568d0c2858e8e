/*
 * Turns the caster into a spiked knight that catches nearby enemies. UnleashPower builds shared
 * stun and damage-over-time templates, attaches effects to the visor, chest and shield bones,
 * creates five anchor slots in a ring around the caster, and starts three coroutines by name.
 * StartPowerEffect fills a free slot each frame with the closest enemy it finds, then stuns it,
 * zeroes its mass, makes it follow the slot and speeds up the caster. MaterialsUpdate and
 * AnimateOtherParts fade the caster's materials and the bone effects in and out. Saved masses,
 * textures, colors and the total speed change are all restored in OnDeathReached or
 * ManagePowerDone.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PorcupineHugPower : Power
{
	private PorcupineHugData m_TypedPowerData;
	/// <summary>
	/// Enemies currently held. This list is passed to the closest-enemy search and walked at the
	/// end to release them.
	/// </summary>
	private List<CharacterController> m_StunnedEnemies;
	/// <summary>
	/// Each held enemy's Rigidbody mass from before it was set to MIN_MASS, used to restore it.
	/// Dictionary.Add throws if the same enemy is added twice.
	/// </summary>
	private Dictionary<CharacterController, float> m_DictStunnedEnemies;
	private StunnedEffectData m_StunData;
	private DamageOverTimeData m_DamageOverTimeData;
	private PlayingFX m_KnightPresetFX;
	private List<AroundKinghtPlace> m_AroundKnightPlaces;
	/// <summary>
	/// Running total of the speed changes applied to the caster, removed all at once in
	/// ManagePowerDone.
	/// </summary>
	private float m_AccumulatedChangedMoveSpeed;
	
	private PlayingFX m_HeadFX;
	private PlayingFX m_BackFX;
	private PlayingFX m_ShieldFX;

	private AudioObject m_LoopSFX;
	
	private const float MIN_MASS = 0.0f;
	/// <summary>
	/// Five slots, set 360 / 5 = 72 degrees apart: 0, 72, 144, 216 and 288.
	/// </summary>
	private const int MAX_POSITION = 5;
	/// <summary>
	/// Divided by 255 when used, giving a shield alpha of about 0.502.
	/// </summary>
	private const float SHIELD_ALPHA = 128f;
	private const float FULL_GLOW_VALUE = 0.25f;
	
	private Color m_InitialShieldMatColor;
	private Color m_InitialBaseMatColor;
	private Color m_InitialHelmetMatColor;
	private Color m_InitialLegMatColor;
	
	private const string ALTTEXT_ID = "_AltTex";
	private const string DISSOLVE_ID = "_Dissolve";
	private const string GLOW_ID = "_GlowColor";
	private const string FULL_GLOW_ID = "_FullGlow";
	private const string COLOR_ID = "_Color";
	/// <summary>
	/// The dissolve tweens from REMOVED_VALUE to ADDED_VALUE (-0.5 to 1.5) over TWEEN_DURATION
	/// seconds, then back again at the end.
	/// </summary>
	private const float ADDED_VALUE = 1.5f;
	private const float REMOVED_VALUE = -0.5f;
	private const float TWEEN_DURATION = 1f;
	private const float VALUE_INCREMENTER = 2f;
	
	/// <summary>
	/// The chest material's original _AltTex, saved before the metal texture replaces it.
	/// </summary>
	private Texture m_TextureHolder;

    public PorcupineHugPower()
    {
    }
    
	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as PorcupineHugData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		m_StunnedEnemies = new List<CharacterController>();
		m_DictStunnedEnemies = new Dictionary<CharacterController, float>();
		// One stun template shared by every enemy caught during this cast.
		m_StunData = new StunnedEffectData {
			m_Caster = mCaster,
			m_Duration = GetDuration(),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(StunnedEffect),
			m_Icon = EFX.STUNNED_FX
		};
		
		// Damage-over-time template applied to each caught enemy, using the flat damage and the AP
		// percent from the data.
		m_DamageOverTimeData = new DamageOverTimeData {
			HitFrequency = m_TypedPowerData.m_DOTHitFrequency,
			m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement) {
				AttackPowerPercent = m_TypedPowerData.m_AP, 
				PowerColor = mPowerData.PowerColor,
			},
			m_Caster = mCaster,
			m_Duration = GetDuration(),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(DamageOverTimeEffect),
		};

		
		Transform headBone = mCaster.KnightVisualRef.VisorBone;
		Transform backBone = mCaster.KnightVisualRef.ChestBone;
		Transform shieldBone = mCaster.KnightVisualRef.ShieldBone;

		// Each bone effect lives for the power's duration plus the data's particle fade wait.
		PlayingFX fxPlayerLayerCasting = PlayPowerFX(m_TypedPowerData.m_GenericCastingFX, mCaster.Position, Vector3.zero,
		                                       GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		fxPlayerLayerCasting.SetParent(mCaster.transform);
		fxPlayerLayerCasting.SetFxColor(m_TypedPowerData.m_GenericCasting_Color);
		
		m_HeadFX = PlayPowerFX(m_TypedPowerData.m_HeadFX, headBone.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_BackFX = PlayPowerFX(m_TypedPowerData.m_BackFX, backBone.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_ShieldFX = PlayPowerFX(GetKnightShield(), shieldBone.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		
		// Must come before StartCoroutine("StartPowerEffect"), because that coroutine runs to its
		// first yield at once and reads m_AroundKnightPlaces.
		InitKnightPreset();
		
		// Spawned at the bone positions, then parented so they follow the animation. The shield
		// effect is also zeroed locally so it sits exactly on its bone.
		m_HeadFX.SetParent(headBone);
		m_BackFX.SetParent(backBone);
		m_ShieldFX.SetParent(shieldBone);
		m_ShieldFX.transform.localPosition = Vector3.zero;
		m_ShieldFX.transform.localEulerAngles = Vector3.zero;

		m_AccumulatedChangedMoveSpeed = 0;
		// Started by string name so ManagePowerDone can stop them by the same name.
		// AnimateOtherParts reads m_HeadFX, m_BackFX and m_ShieldFX, so these must already be set.
		StartCoroutine("AnimateOtherParts");
		StartCoroutine("StartPowerEffect");
		StartCoroutine("MaterialsUpdate");

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX, 1f, 0f);
		if( m_LoopSFX != null ) {
			// Clears the reference when the loop sound ends by itself, so ManagePowerDone only
			// fades a sound that is still playing.
			m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) {
				m_LoopSFX = null;
			});
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, mCaster.transform, 1f, 0f);
	}
	
	private void InitKnightPreset()
	{
		
		m_KnightPresetFX = PlayPowerFX(m_TypedPowerData.m_KnightPresetPrefab, mCaster.Position, Vector3.zero,
		                               GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_KnightPresetFX.SetParent(mCaster.transform);
		m_KnightPresetFX.transform.localPosition = Vector3.zero;
		m_KnightPresetFX.transform.localEulerAngles = Vector3.zero;
		
		m_AroundKnightPlaces = new List<AroundKinghtPlace>();
		for (int i = 0; i < MAX_POSITION; i++)
			{
				// One empty object per slot, parented to the preset. It is turned 72 degrees times
				// i around Y and pushed outward along its forward axis; for example a radius of 2
				// puts slot 1 two units out at 72 degrees.
				GameObject dummy = new GameObject("pos_"+i);
				dummy.transform.parent = m_KnightPresetFX.transform;
				dummy.transform.localPosition = Vector3.zero;
				dummy.transform.localEulerAngles = new Vector3(0, 360 / MAX_POSITION * i, 0f);
				dummy.transform.Translate(dummy.transform.forward * m_TypedPowerData.m_SpikeRadius, Space.World);

			m_AroundKnightPlaces.Add(new AroundKinghtPlace(dummy.transform, true));
			}
	}
	
	private IEnumerator StartPowerEffect()
	{
		// Runs every frame until ManagePowerDone stops it.
		while (true)
		{
		for (int i = 0; i < MAX_POSITION; i++)
			{
				// Closest character on layer 16 within m_SpikeRadius of this slot, with
				// m_StunnedEnemies passed to the search.
				CharacterController enemyCharac = CombatEnemyUtil.GetClosestCharacterInRange(m_AroundKnightPlaces[i].mTransform.position, m_TypedPowerData.m_SpikeRadius,
																	 1 << 16, m_StunnedEnemies);

				// A slot takes an enemy only while it is free, and only if the enemy is targetable
				// and not immune to crowd control.
				if (enemyCharac != null && enemyCharac.IsTargetable() && !enemyCharac.IsImmuneToCrowdControl && m_AroundKnightPlaces[i].mIsFree)
				{
					StunnedEffect statusEffect = enemyCharac.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor, true);
					if (statusEffect != null)
					{
						// The death handler frees this slot and restores the mass if the enemy
						// dies while held.
						enemyCharac.DeathReached += OnDeathReached;
						
						AddSimpleFollow(enemyCharac, m_AroundKnightPlaces[i].mTransform);
						
						m_AroundKnightPlaces[i].mIsFree = false;
						
						m_StunnedEnemies.Add(enemyCharac);
						// The mass is saved before SetEnemyMass zeroes it.
						m_DictStunnedEnemies.Add(enemyCharac, enemyCharac.GetComponent<Rigidbody>().mass);
						
						SetEnemyMass(enemyCharac, MIN_MASS);
						statusEffect.Init(m_StunData);
						
						// Adds to the caster's speed for each enemy caught; for example three
						// enemies at 0.1 each gives a total of 0.3.
						m_AccumulatedChangedMoveSpeed += m_TypedPowerData.m_SpeedMultipler;
						mCaster.ChangeMoveSpeed(m_TypedPowerData.m_SpeedMultipler, true);
						
						MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_StunkSFX, enemyCharac.transform, 1f, 0f);
					}
					
					// Damage over time is tried whenever the slot conditions pass, whether or not
					// the stun was added.
					DamageOverTimeEffect damageStatusEffect = enemyCharac.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, true);
					if (damageStatusEffect != null)
					{
						damageStatusEffect.Init(m_DamageOverTimeData);
					}
				}
			}
		yield return null;
		}
	}
	
	private void SetEnemyMass(CharacterController aEnemy, float aMass)
	{
		aEnemy.GetComponent<Rigidbody>().mass = aMass;
	}
	
	/// <summary>
	/// Undoes one enemy's capture. The mass is restored and both collections are cleaned only if
	/// the enemy was in the dictionary, but the speed share is always removed.
	/// FreeAroundKnightPlace reads the enemy's SimpleFollow target, so it must run before
	/// RemoveSimpleFollow destroys that component.
	/// </summary>
	private void OnDeathReached(CharacterController aEnemy)
	{
		aEnemy.DeathReached -= OnDeathReached;
		float mass;
			if (m_DictStunnedEnemies.TryGetValue(aEnemy, out mass))
		{
		SetEnemyMass(aEnemy, mass); 
		m_StunnedEnemies.Remove(aEnemy);
		m_DictStunnedEnemies.Remove(aEnemy);
		}
		
		
		m_AccumulatedChangedMoveSpeed -= m_TypedPowerData.m_SpeedMultipler;
		mCaster.ChangeMoveSpeed(-m_TypedPowerData.m_SpeedMultipler, true);
		
		FreeAroundKnightPlace(aEnemy);
		RemoveSimpleFollow(aEnemy);
	}
	
	/// <summary>
	/// Finds the slot by comparing each slot transform with the target of the enemy's SimpleFollow,
	/// and marks that slot free again.
	/// </summary>
	private void FreeAroundKnightPlace(CharacterController aEnemy)
	{
		for (int i = 0; i < m_AroundKnightPlaces.Count; i++)
			{
				SimpleFollow dummy = aEnemy.GetComponent<SimpleFollow>();
				if (dummy != null)
			{
				if (m_AroundKnightPlaces[i].mTransform == dummy.m_Target) 
					{
						m_AroundKnightPlaces[i].mIsFree = true;
					}
			}
			}
	}
	
	private void AddSimpleFollow(CharacterController aEnemy, Transform aTarget)
	{
		SimpleFollow dummy = aEnemy.gameObject.AddComponent<SimpleFollow>();
		dummy.m_Target = aTarget;
	}
	
	private void RemoveSimpleFollow(CharacterController aEnemy)
	{
		SimpleFollow dummy = aEnemy.GetComponent<SimpleFollow>();
		if (dummy != null)
			Destroy(dummy);
	}
	
	/// <summary>
	/// Returns the shield effect for the caster's knight type; any type outside the five cases
	/// returns null.
	/// </summary>
	private RData GetKnightShield()
	{
		RData result = null;
        switch (mCaster.GetKnightType())
        {
		case EKnightType.Clay:
                result = m_TypedPowerData.m_ShieldClayFX;
                break;
            case EKnightType.Macy:
                result = m_TypedPowerData.m_ShieldMacyFX;
                break;
            case EKnightType.Aaron:
                result = m_TypedPowerData.m_ShieldArronFX;
                break;
            case EKnightType.Lance:
                result = m_TypedPowerData.m_ShieldLanceFX;
                break;
            case EKnightType.Axl:
                result = m_TypedPowerData.m_ShieldAxlFX;
                break;
        }
        return result;
	}
	
	/// <summary>
	/// Passing true puts the metal texture into _AltTex on the first material of the base, helmet,
	/// chest and weapon parts. Passing false puts m_TextureHolder back. Nothing happens when
	/// mCaster is null.
	/// </summary>
	private void SwapMetalAndGoldTextures(bool IsActivatingPower)
	{
		if (mCaster != null)
		{
		if (IsActivatingPower)
		{
		mCaster.KnightVisualRef.m_BasePart.materials[0].SetTexture(ALTTEXT_ID, m_TypedPowerData.m_MetalTexture);
		mCaster.KnightVisualRef.m_HelmetPart.materials[0].SetTexture(ALTTEXT_ID, m_TypedPowerData.m_MetalTexture);
		mCaster.KnightVisualRef.ChestPart.materials[0].SetTexture(ALTTEXT_ID, m_TypedPowerData.m_MetalTexture);
		mCaster.KnightVisualRef.m_WeaponPart.materials[0].SetTexture(ALTTEXT_ID, m_TypedPowerData.m_MetalTexture);
		}
		else
		{
		mCaster.KnightVisualRef.m_BasePart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
		mCaster.KnightVisualRef.m_HelmetPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
		mCaster.KnightVisualRef.ChestPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
		mCaster.KnightVisualRef.m_WeaponPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);	
		}
		}
	}
	

	
	/// <summary>
	/// Saves the original _AltTex and glow colors, then sets silver glow at FULL_GLOW_VALUE on the
	/// helmet, chest and base parts. It must run before SwapMetalAndGoldTextures(true) so the saved
	/// texture is the original.
	/// </summary>
	private void AdjustKnightFullGlowColor()
	{
	m_TextureHolder = mCaster.KnightVisualRef.m_ChestPart.materials[0].GetTexture(ALTTEXT_ID);

        Material m_HelmetMat =  mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material m_BaseMat =  mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material m_LegMat =  mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];

        m_InitialHelmetMatColor = m_HelmetMat.GetColor(GLOW_ID);
        m_InitialBaseMatColor = m_BaseMat.GetColor(GLOW_ID);
        m_InitialLegMatColor = m_LegMat.GetColor(GLOW_ID);

        m_HelmetMat.SetColor(GLOW_ID, m_TypedPowerData.m_SilverGlow);
        m_BaseMat.SetColor(GLOW_ID, m_TypedPowerData.m_SilverGlow);
        m_LegMat.SetColor(GLOW_ID, m_TypedPowerData.m_SilverGlow);

        m_HelmetMat.SetFloat(FULL_GLOW_ID, FULL_GLOW_VALUE);
        m_BaseMat.SetFloat(FULL_GLOW_ID, FULL_GLOW_VALUE);
        m_LegMat.SetFloat(FULL_GLOW_ID, FULL_GLOW_VALUE);
	}
	
	/// <summary>
	/// Sets the given color, with alpha SHIELD_ALPHA / 255, on both shield materials.
	/// </summary>
	private void PowerGlowShield(Color aColor)
	{
		Material m_ShieldPartMat =  mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material m_ShieldPart02Mat =  mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
		
		Color lGlowColor = aColor;
		lGlowColor.a = SHIELD_ALPHA / 255;
		m_ShieldPartMat.SetColor(COLOR_ID, lGlowColor);
		m_ShieldPart02Mat.SetColor(COLOR_ID, lGlowColor);
	}
	
	/// <summary>
	/// Puts the shield color back with alpha forced to 1, turns full glow off, and restores the
	/// glow colors saved in AdjustKnightFullGlowColor.
	/// </summary>
	private void StopGlow()
	{
		Material m_ShieldPartMat =  mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material m_ShieldPart02Mat = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
		Material m_HelmetMat =  mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material m_BaseMat =  mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material m_LegMat =  mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
		
		Color lColorToSet =  m_InitialShieldMatColor;
		lColorToSet.a = 1;
		m_ShieldPartMat.SetColor(COLOR_ID, lColorToSet);
		m_ShieldPart02Mat.SetColor(COLOR_ID, lColorToSet);
		
		m_HelmetMat.SetFloat(FULL_GLOW_ID, 0);
		m_BaseMat.SetFloat(FULL_GLOW_ID, 0);
		m_LegMat.SetFloat(FULL_GLOW_ID, 0);

        m_HelmetMat.SetColor(GLOW_ID, m_InitialHelmetMatColor);
        m_BaseMat.SetColor(GLOW_ID, m_InitialBaseMatColor);
        m_LegMat.SetColor(GLOW_ID, m_InitialLegMatColor);
	}
	
	/// <summary>
	/// The timeline has three phases: dissolve in over one second, hold, then dissolve out over one
	/// second. For example, a duration of 6 tweens in from 0 to 1 s, holds until RemainingTime is 1
	/// or less, then tweens out. Mathf.Lerp clamps its t, and the exact end value is written after
	/// each tween.
	/// </summary>
	private IEnumerator MaterialsUpdate ()
	{
		m_InitialShieldMatColor = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
		AdjustKnightFullGlowColor();
		
		SwapMetalAndGoldTextures(true);
		
		float time = 0f;
		while (time < TWEEN_DURATION)
		{
			time += Time.deltaTime;
			SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(REMOVED_VALUE,ADDED_VALUE, time / TWEEN_DURATION));
			yield return null;
		}
		
		SetFloatMaterials(DISSOLVE_ID, ADDED_VALUE);
		
		// Starts the fade-out one TWEEN_DURATION before the power ends, so it finishes about when
		// the power does.
		while (RemainingTime > TWEEN_DURATION)
		{
			yield return null;
		}
		
		time = 0f;
		while (time < TWEEN_DURATION)
		{
			time += Time.deltaTime;
			SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(ADDED_VALUE, REMOVED_VALUE, time / TWEEN_DURATION));
			yield return null;
		}
		
		SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);
		StopGlow();
		SwapMetalAndGoldTextures(false);

	}
	
	private void SetFloatMaterials (string a_Id, float a_Value)
	{
		mCaster.KnightVisualRef.m_BasePart.materials[0].SetFloat(a_Id, a_Value);
		mCaster.KnightVisualRef.m_HelmetPart.materials[0].SetFloat(a_Id, a_Value);
		mCaster.KnightVisualRef.ChestPart.materials[0].SetFloat(a_Id, a_Value);
		mCaster.KnightVisualRef.m_WeaponPart.materials[0].SetFloat(a_Id, a_Value);
	}
	
	/// <summary>
	/// Raises the emission intensity of the three bone effects from 0 to 1 over half the duration,
	/// then lowers it back to 0 over the other half. For example, a duration of 4 gives 2 seconds
	/// each way. Each frame writes the value worked out on the frame before.
	/// </summary>
	private IEnumerator AnimateOtherParts()
	{
		float sequenceDuration = GetDuration() / 2;
		
		Material headMat = m_HeadFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<MeshRenderer>().material;
		Material backMat = m_BackFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<MeshRenderer>().material;
		Material shieldMat = m_ShieldFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<MeshRenderer>().material;
        
		float introTime = 0;
		float emissionIntensity = 0.0f;
		while (introTime < sequenceDuration)
		{
			introTime += Time.deltaTime;
		
			headMat.SetFloat("_EmissionIntensity", emissionIntensity);
			backMat.SetFloat("_EmissionIntensity", emissionIntensity);
			shieldMat.SetFloat("_EmissionIntensity", emissionIntensity);
		
			emissionIntensity = Mathf.Lerp(0.0f, 1, introTime / sequenceDuration);
			
			yield return null;
		}
		
		introTime = 0;
		while (introTime < sequenceDuration)
		{
			introTime += Time.deltaTime;
		
			headMat.SetFloat("_EmissionIntensity", emissionIntensity);
			backMat.SetFloat("_EmissionIntensity", emissionIntensity);
			shieldMat.SetFloat("_EmissionIntensity", emissionIntensity);
		
			emissionIntensity = Mathf.Lerp(1, 0, introTime / sequenceDuration);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Undoes everything the power applied. It stops the three named coroutines, then restores
	/// textures, dissolve and glow in case MaterialsUpdate was cut short. It fades the loop sound
	/// over 2 seconds and releases each held enemy. Finally it restores the saved masses, destroys
	/// the slot objects and removes the total speed change.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopCoroutine("AnimateOtherParts");
		StopCoroutine("StartPowerEffect");
		StopCoroutine("MaterialsUpdate");
		
		// Restores the saved textures, glow and dissolve even if MaterialsUpdate was stopped before
		// its own restore step.
		SwapMetalAndGoldTextures(false);
		if (mCaster != null)
		{
			SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);
			StopGlow();
		}

		if( m_LoopSFX != null ) {
			m_LoopSFX.FadeOut(2.0f);
			m_LoopSFX = null;
		}

		if (m_StunnedEnemies != null)
		{
			for (int i = 0; i < m_StunnedEnemies.Count; i++)
			{
				if (m_StunnedEnemies[i] != null)
					{
						StunnedEffect stunnedEffect = m_StunnedEnemies[i].GetComponent<StunnedEffect>();
						DamageOverTimeEffect damageOverTimeEffect = m_StunnedEnemies[i].GetComponent<DamageOverTimeEffect>();

						if (stunnedEffect != null)
							stunnedEffect.EndEffect();
						if (damageOverTimeEffect != null)
							damageOverTimeEffect.EndEffect();
						
						
						
						m_StunnedEnemies[i].DeathReached -= OnDeathReached;
						RemoveSimpleFollow(m_StunnedEnemies[i]);
						
						// Pushes each released enemy along the direction from the caster to that
						// enemy.
						m_StunnedEnemies[i].KnockBack(m_StunnedEnemies[i].Position - mCaster.Position, m_TypedPowerData.m_KnockbackStrength);
						
					}
				}
			m_StunnedEnemies.Clear();
			
			
			if (m_DictStunnedEnemies != null)
			{
				foreach(KeyValuePair<CharacterController, float> entry in m_DictStunnedEnemies)
				{
					// Restores every mass still saved; entries for enemies that died were already
					// removed by OnDeathReached.
					entry.Key.GetComponent<Rigidbody>().mass = entry.Value;
				}
				m_DictStunnedEnemies.Clear();
			}
			
		}


		if (m_KnightPresetFX != null)
			{
			// Destroys the slot objects under the preset. Destroy takes effect only after the
			// current frame, so childCount does not change during the loop.
			for (int j = 0; j < m_KnightPresetFX.transform.childCount; j++)
				{
					Destroy(m_KnightPresetFX.transform.GetChild(j).gameObject);
				}
			}

		if (mCaster != null)
		mCaster.ChangeMoveSpeed(-m_AccumulatedChangedMoveSpeed, true);
	}
	
	/// <summary>
	/// One anchor slot: the transform a caught enemy follows, and whether the slot is free to take
	/// a new enemy.
	/// </summary>
	private class AroundKinghtPlace
	{
		public Transform mTransform;
		public bool mIsFree;
		
		public AroundKinghtPlace (Transform aTransform, bool aIsFree)
		{
			mTransform = aTransform;
			mIsFree = aIsFree;
		}
	}
}
