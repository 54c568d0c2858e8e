/*
 * Plays a rise sound and effect, starts a footstep loop, and adds a DarkDropTrailEffect to the
 * caster built from the power's data. The trail data carries the damage settings the trail applies
 * to characters entering it, with the enemy layer as its hit layer. ManagePowerDone only stops the
 * footstep loop.
 */
using UnityEngine;

public class DarkDropPower : Power
{
	private DarkDropData m_TypedPowerData;
	private AudioObject m_LoopSFX;

	public DarkDropPower()
		: base()
	{ }

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as DarkDropData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("DarkDrop_Rise_SFX", 1f, 0f);
		// Kept so ManagePowerDone can stop it; DarkDropTrailEffect also stops this sound by name
		// when it ends.
		m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("DarkDrop_Footstep_SFX", 1f, 0f);
		// The rise effect uses m_FXRiseDuration rather than the power duration.
		PlayPowerFX(m_TypedPowerData.m_FX_Rise, mCaster.transform.position, Vector3.forward, m_TypedPowerData.m_FXRiseDuration, -1f, true);

		DarkDropTrailEffect vTrail = mCaster.AddStatusEffect<DarkDropTrailEffect>(mPowerData.PowerColor, true);
		// m_TrailDurationAdded fills both the added trail time and the collider drop frequency;
		// the trail also waits that long before its base EffectDone.
		DarkDropTrailEffectData vTrailData = new DarkDropTrailEffectData()
		{
			m_Duration = GetDuration(),
			m_PowerColor = mPowerData.PowerColor,
			m_TrailDurationAdded = m_TypedPowerData.m_TrailDurationAdded,
			m_FX_TrailFadeIn = m_TypedPowerData.m_FX_TrailFadeIn,
			m_EffectDuration = m_TypedPowerData.m_EffectDuration,

			m_StatusClass = typeof(DarkDropTrailEffect),
			m_ColliderRData = m_TypedPowerData.m_TrailCollider,
			m_TrailRData = m_TypedPowerData.m_FX_Trail,
			m_DestroyColliderFrequency = m_TypedPowerData.m_TrailDurationAdded,
			m_HitFrequency = m_TypedPowerData.m_HitFrequency,
			m_HitLayer = LayerMaskConstants.ENEMY,
			m_PowerID = mPowerData.PowerID,
			m_Caster = mCaster,
			m_PowerElement = mPowerData.m_PowerElement,
			m_HitData = new HitData(m_TypedPowerData.m_BaseDamage, mCaster, mPowerData.m_PowerElement)
			{
				AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent,
				PowerColor = mPowerData.PowerColor
			}
		};
		// Init runs after the effect is added; the trail reads this data back as
		// DarkDropTrailEffectData.
		vTrail.Init(vTrailData);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// The loop sound is faded over one second, when one is playing.
		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop(1f);
			m_LoopSFX = null;
		}
	}
}
