/*
 * Extends the trail status effect so characters entering the trail are confused and take damage
 * over time, and lose that damage effect when they leave. Init keeps the typed data all handlers
 * read, so it must run before any character enters. EffectDone stops the footstep sound, stops
 * dropping colliders and clears the collider list, then runs the base EffectDone only after
 * m_TrailDurationAdded seconds.
 */
using System.Collections;
using UnityEngine;

public class DarkDropTrailEffect : TrailEffect
{
	private DarkDropTrailEffectData m_TypedData;

	public DarkDropTrailEffect()
		: base()
	{ }

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		m_TypedData = aData as DarkDropTrailEffectData;
	}

	protected override void CharacterEnteredTrail(CharacterController aCharacter)
	{
		// The hit sound plays on every entry, even for characters the targetable check then skips.
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("DarkDrop_Hit_SFX", aCharacter.transform, 1f, 0f);
		AddBlindEffect(aCharacter);
		AddDamageOverTimeEffect(aCharacter);
		base.CharacterEnteredTrail(aCharacter);
	}

	private void AddBlindEffect(CharacterController aCharacter)
	{
		if (aCharacter.IsTargetable())
		{
			// Lasts PowerUtil.GetDuration of m_EffectDuration and the power color, the same value
			// the damage over time gets.
			aCharacter.GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, m_TypedData.m_PowerColor, PowerUtil.GetDuration(m_TypedData.m_EffectDuration, m_TypedData.m_PowerColor), EFX.BLIND_ICON));
		}
	}

	private void AddDamageOverTimeEffect(CharacterController aCharacter)
	{
		DamageOverTimeEffect vDOT = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
		// A character that already has any DamageOverTimeEffect keeps it and gets no new one, so
		// re-entering does not stack damage.
		if (vDOT != null)
		{
			return;
		}

		vDOT = aCharacter.AddStatusEffect<DamageOverTimeEffect>(m_TypedData.m_PowerColor, false);
		// AddStatusEffect can give null, and then no damage is added.
		if (vDOT != null)
		{
			DamageOverTimeData vDOTData = new DamageOverTimeData();
			vDOTData.m_Duration = PowerUtil.GetDuration(m_TypedData.m_EffectDuration, m_TypedData.m_PowerColor);
			vDOTData.HitFrequency = m_TypedData.m_HitFrequency;
			vDOTData.m_HitData = m_TypedData.m_HitData;
			vDOTData.m_StatusClass = typeof(DamageOverTimeEffect);
			vDOTData.m_PowerColor = m_TypedData.m_PowerColor;
			// The element comes from this effect's own m_StatusElement rather than the trail data.
			vDOTData.m_PowerElement = m_StatusElement;
			vDOT.Init(vDOTData);
		}
	}

	protected override void CharacterLeavedTrail(CharacterController aCharacter)
	{
		RemoveDamageOverTimeEffect(aCharacter);
		base.CharacterLeavedTrail(aCharacter);
	}

	private void RemoveDamageOverTimeEffect(CharacterController aCharacter)
	{
		DamageOverTimeEffect vDOT = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
		// Ends whichever DamageOverTimeEffect the character has, even one this trail did not add.
		if (vDOT != null)
		{
			vDOT.EndEffect();
		}
	}

	protected override void EffectDone()
	{
		// Stops the footstep loop started by DarkDropPower by name, passing m_TrailDurationAdded.
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound("DarkDrop_Footstep_SFX", m_TypedData.m_TrailDurationAdded);
		StopDroppingColliders();
		ClearColliderList();

		// Stopping first means a second EffectDone restarts the wait rather than running two.
		StopCoroutine("WaitUntilDone");
		StartCoroutine("WaitUntilDone");
	}

	private IEnumerator WaitUntilDone()
	{
		yield return new WaitForSeconds(m_TypedData.m_TrailDurationAdded);
		base.EffectDone();
	}
}
