/*
 * Temporarily changes how much damage a character takes. Init adds a multiplier and a flat amount
 * on the controller, and EffectDone subtracts the same values, so each application is undone only
 * when it ends through EffectDone.
 */
using BelmeZa;
using UnityEngine;

public class ReceivedDamageModifierEffect : StatusEffect
{
	private float mDamageReduction;
	private string mPoolName;
	private int mFlatDamage;

	private RData mFX;
	private PlayingFX mPlayingFX;
	
	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		ReceivedDamageModifierEffectData reductionModifier = aData as ReceivedDamageModifierEffectData;
		mDamageReduction = reductionModifier.DamageReduction;
		
		mFX = reductionModifier.VulnerabilityFX;
		mPoolName = reductionModifier.PoolName;
		mFlatDamage = reductionModifier.mFlatDamage;

		// The values are added rather than set, so several of these effects can be active at once
		// and are removed one at a time.
		m_Controller.AddReceivedDamageMultiplier(mDamageReduction);
		m_Controller.AddFlatDamageToReceive(mFlatDamage);
		
		if (mFX != null)
		{
			// The visual is parented to the character so that it follows the character.
			mPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(mFX, transform.position, Vector3.zero, 0, mPoolName, mDuration);
			mPlayingFX.transform.parent = transform;
		}
	}
	
	protected override void EffectDone()
	{
		if (mPlayingFX != null)
		{
			mPlayingFX.AddToPool();
			mPlayingFX = null;
		}
		m_Controller.AddReceivedDamageMultiplier(-mDamageReduction);
		m_Controller.AddFlatDamageToReceive(-mFlatDamage);
		base.EffectDone();
	}
}

public class ReceivedDamageModifierEffectData : StatusEffectData
{
	public int mFlatDamage;
	public float DamageReduction;
	public RData VulnerabilityFX;
	public string PoolName = "CombatGeneric";
}
