/*
 * Strikes everyone in the zone with lightning at a fixed interval, but only while a knight is
 * close. InitForbiddenGPI builds reusable hit, stun and damage-modifier data and starts the timer
 * at a random point in the interval, so separate instances fall out of step. Each frame, Update
 * advances the timer and lerps the ground shader parameters from their initial values toward 1.
 * When the timer passes the interval, it strikes and snaps the parameters back. Ground renderers
 * are supplied from outside through ClearRenderers and AddRenderer.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.CommonInterface.RData;
using UnityEngine;

public class ForbiddenGPILightning : ForbiddenGPI 
{
	private float m_LightTimer = 0.0f;

	private HitData m_LightningHitData = null;
	private StatusEffectData m_StunEffectData = null;
	private ReceivedDamageModifierEffectData m_ReceivedDamageModifierEffectData = null;

	public GameObject m_LightningFX;

	public List<Renderer> m_GroundLightningRendererList = new List<Renderer>();

	private float m_CurrentFrequency;
	private float m_CurrentPulseMax;
	private float m_CurrentPulseMin;
	private float m_CurrentEmission;

	private const float INITIAL_FREQUENCY = 40f; 
	private const float INITIAL_PULSE_MAX = 25f; 
	private const float INITIAL_PULSE_MIN = 5f; 
	private const float INITIAL_EMISSION = 5f; 

	public override void InitForbiddenGPI() 
	{
		base.InitForbiddenGPI();

		// One HitData object is reused and refilled for each character hit.
		this.m_LightningHitData = new HitData(0, null, null);
		this.m_StunEffectData = new StatusEffectData();
		this.m_StunEffectData.m_IsForbiddenGPI = true;
		this.m_StunEffectData.m_StatusClass = typeof(StunnedEffect);
		this.m_StunEffectData.m_PowerColor = EPowerColor.NONE;
		this.m_StunEffectData.m_Duration = this.TypedData.m_StunDuration;

		this.m_ReceivedDamageModifierEffectData = new ReceivedDamageModifierEffectData();
		this.m_ReceivedDamageModifierEffectData.m_IsForbiddenGPI = true;
		this.m_ReceivedDamageModifierEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
		this.m_ReceivedDamageModifierEffectData.m_PowerColor = EPowerColor.NONE;
		this.m_ReceivedDamageModifierEffectData.m_Duration = this.TypedData.m_StunDuration;
		this.m_ReceivedDamageModifierEffectData.DamageReduction = 1.0f;

		// For example, with an interval of 4 the first strike comes somewhere between 0 and 4
		// seconds after a knight gets close.
		this.m_LightTimer = UnityEngine.Random.Range(0.0f, this.TypedData.m_LightningInterval);
	}

	public void ClearRenderers()
	{
		this.m_GroundLightningRendererList.Clear();
	}

	public void AddRenderer(Renderer aMat)
	{
		this.m_GroundLightningRendererList.Add(aMat);
	}

	protected override void AddIdleFX(CharacterController aChar)
	{
		KnightController knightController = aChar.GetComponent<KnightController>();

		// This effect attaches only to knights, and only once, because m_IdleFX stays set after
		// the first one.
		if (this.m_IdleFX == null && knightController && !RData.IsNullOrEmpty(this.Data.m_InGPIIdleFX))
		{
			this.m_IdleFX = MonoSingleton<FXManager>.Instance.PlayFX(this.Data.m_InGPIIdleFX);
			this.m_IdleFX.SetParent(knightController.KnightVisualRef.HitFXParent.transform);
			this.m_IdleFX.gameObject.transform.localPosition = Vector3.zero;
		}
	}

	protected void Update()
	{
		if (!this.IsKnightClose())
		{
			return;
		}

		// The timer freezes while no knight is close, so the build-up resumes where it stopped.
		this.m_LightTimer += Time.deltaTime;

		// Mathf.Lerp clamps its factor to 0..1. With an interval of 4 and a timer of 2, the
		// frequency is Lerp(40, 1, 0.5) = 20.5.
		this.m_CurrentFrequency = Mathf.Lerp(INITIAL_FREQUENCY, 1.0f, this.m_LightTimer / this.TypedData.m_LightningInterval);
		this.m_CurrentPulseMax = Mathf.Lerp(INITIAL_PULSE_MAX, 1.0f, this.m_LightTimer / this.TypedData.m_LightningInterval);
		this.m_CurrentPulseMin = Mathf.Lerp(INITIAL_PULSE_MIN, 1.0f, this.m_LightTimer / this.TypedData.m_LightningInterval);
		this.m_CurrentEmission = Mathf.Lerp(INITIAL_EMISSION, 1.0f, this.m_LightTimer / this.TypedData.m_LightningInterval);

		if (this.m_LightTimer > this.TypedData.m_LightningInterval)
		{
			// Subtracting instead of zeroing keeps the overshoot: a timer of 4.02 with an interval
			// of 4 carries 0.02 into the next cycle.
			this.m_LightTimer -= this.TypedData.m_LightningInterval;

			this.SpawnLightning();

			this.ResetGroundLightningMaterial();
		}

		this.UpdateMaterialsValues();
	}

	private void ResetGroundLightningMaterial()
	{
		this.m_CurrentFrequency = INITIAL_FREQUENCY;
		this.m_CurrentPulseMax = INITIAL_PULSE_MAX;
		this.m_CurrentPulseMin = INITIAL_PULSE_MIN;
		this.m_CurrentEmission = INITIAL_EMISSION;
	}

	private void UpdateMaterialsValues()
	{
		for (int i = 0; i < m_GroundLightningRendererList.Count; i++)
		{
			this.m_GroundLightningRendererList[i].material.SetFloat("_Frequency", this.m_CurrentFrequency);
			this.m_GroundLightningRendererList[i].material.SetFloat("_PulseMin", this.m_CurrentPulseMin);
			this.m_GroundLightningRendererList[i].material.SetFloat("_PulseMax", this.m_CurrentPulseMax);
			this.m_GroundLightningRendererList[i].material.SetFloat("_EmissionLM", this.m_CurrentEmission);
		}

	}

	private void SpawnLightning()
	{
		if (this.m_LightningFX)
		{
			this.m_LightningFX.SetActive(true);
			MonoSingleton<GameAudioManager>.Instance.Play2DSound("Lightning_ColumnAppear_SFX");

			// Invoke looks the method up by its name string, so renaming StopLightningFX would
			// silently stop the effect from ever turning off.
			Invoke("StopLightningFX", 1.5f);
		}

		if (this.m_EffectZone == null || this.m_EffectZone.ListCharacterAffected == null)
		{
			return;
		}

		foreach (KeyValuePair<CharacterController, int> character in this.m_EffectZone.ListCharacterAffected)
		{
			// Untouchable characters receive no damage, no sound and no status effects.
			if (!character.Key.IsUntouchable)
			{

				// Damage scales with maximum HP and is truncated to an int. For example, MaxHP
				// 1000 with a percent of 0.05 gives 1000 × 0.05 × 2 = 100.
				int dmgValue = (int)((character.Key.MaxHP) * this.TypedData.m_LightningDamagePercent * 2f);

				this.m_LightningHitData.ResetHitData(dmgValue, 0, 0, null, null);

				character.Key.ReceiveHit(this.m_LightningHitData);

				MonoSingleton<GameAudioManager>.Instance.Play2DSound("Lightning_BattleSuitDamage_SFX");

				StunnedEffect stunEffect = character.Key.AddStatusEffect<StunnedEffect>(EPowerColor.NONE, false);
				// Status effects are initialised only when AddStatusEffect returns an instance.
				if (stunEffect != null)
				{
					stunEffect.Init(this.m_StunEffectData);
				}

				ReceivedDamageModifierEffect recDmgEffect = character.Key.AddStatusEffect<ReceivedDamageModifierEffect>(EPowerColor.NONE, false);
				if (recDmgEffect != null)
				{
					recDmgEffect.Init(this.m_ReceivedDamageModifierEffectData);
				}

			}
		}
	}

	private void StopLightningFX()
	{
		this.m_LightningFX.SetActive(false);
	}

	private ForbiddenGPILightningData TypedData
	{
		get
		{
			// Data is fetched lazily from the map when missing, so TypedData works even if it is
			// read before Data has been assigned.
			if (this.Data == null)
			{
				this.Data = EForbiddenGPIMap.GetForbiddenGPIData(EForbiddenGPI.Lightning);
			}
			return this.Data as ForbiddenGPILightningData;
		}
	}
}
