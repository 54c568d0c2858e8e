/*
 * DazzlingHeroData holds the critical bonus and weapon glow color that DazzlingHeroPower applies
 * when unleashed. UnleashPower starts a 2D loop sound, adds a CriticalModifierEffect to the caster
 * for the power's duration, and plays an aura effect parented to the caster whose particles all
 * get the power duration as start lifetime. It then picks a knight-specific weapon glow, attaches
 * it to the weapon bone and, except for Aaron, recolors the glow's trail and particles to
 * m_WeaponFXColor. ManagePowerDone fades the loop sound.
 */
using UnityEngine;

public class DazzlingHeroData : PowerData
{
	public Color m_WeaponFXColor = Color.yellow;
	/// <summary>
	/// Passed through GetEffect to get the bonus actually applied.
	/// </summary>
	public float CriticalChanceBonus = 1f;
}

public class DazzlingHeroPower : Power
{
	private DazzlingHeroData m_TypedPowerData;
	private PlayingFX mDazzlingHeroFX;
	private EFX m_CurrentWeapFX;
	private PlayingFX m_WeaponFXGO;
	private ParticleSystem[] m_ParticleSystems;
	private AudioObject m_LoopSFX;

	public DazzlingHeroPower()
		: base()
	{ }

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as DazzlingHeroData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_DazzlingHero", 1f, 0f);
		if (m_LoopSFX != null)
		{
			// Clears the field once the sound ends, so ManagePowerDone does not fade a finished
			// sound.
			m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
		}

		CriticalModifierEffect vModifierEffect = mCaster.AddStatusEffect<CriticalModifierEffect>(mPowerData.PowerColor, true);
		// Skipped when AddStatusEffect gives null.
		if (vModifierEffect != null)
		{
			CriticalModifierEffectData vModifierData = new CriticalModifierEffectData();
			vModifierData.CriticalChanceBonus = GetEffect(m_TypedPowerData.CriticalChanceBonus);
			vModifierData.m_Duration = GetDuration();
			vModifierData.m_StatusClass = typeof(CriticalModifierEffect);
			vModifierData.m_Caster = mCaster;
			vModifierData.m_PowerColor = mPowerData.PowerColor;
			vModifierData.m_PowerElement = mPowerData.m_PowerElement;
			vModifierEffect.Init(vModifierData);
		}

		mDazzlingHeroFX = PlayPowerFX(EFX.DAZZLING_HERO_FX, mCaster.transform.position, Vector3.forward, 0f, -1f, false);
		mDazzlingHeroFX.transform.parent = mCaster.transform;
		var vParticleSystems = mDazzlingHeroFX.GetComponentsInChildren<ParticleSystem>();
		// Every particle system of the aura gets startLifetime equal to the power duration, e.g. 8
		// for an 8-second power.
		for (int i = vParticleSystems.Length - 1; i >= 0; i--)
		{
			var vParticleMain = vParticleSystems[i].main;
			vParticleMain.startLifetime = GetDuration();
		}

		// InitWeapon must run before SetWeaponFX, which plays m_CurrentWeapFX; a knight type
		// missing from the switch leaves the field unchanged.
		InitWeapon();
		SetWeaponFX();
	}

	private void SetWeaponFX()
	{
		m_WeaponFXGO = PlayPowerFX(m_CurrentWeapFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules, false);
		// Parented to the weapon bone with zero local position and angles, so it follows the
		// weapon.
		m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

		// Aaron's glow keeps its own colors.
		if (mCaster.GetKnightType() != EKnightType.Aaron)
			SetWeaponFXColor();
	}

	private void InitWeapon()
	{
		switch (mCaster.GetKnightType())
		{
			case EKnightType.Clay:
				m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
				break;

			case EKnightType.Macy:
				m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW;
				break;

			case EKnightType.Aaron:
				m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW;
				break;

			case EKnightType.Lance:
				m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
				break;

			case EKnightType.Axl:
				m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW;
				break;
		}
	}

	private void SetWeaponFXColor()
	{
		m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
		MeleeWeaponTrail vWeaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
		Color[] vColors = vWeaponTrail._colors;
		// Every entry of the trail's color array gets the one glow color, and the array is
		// assigned back.
		for (int i = 0; i < vColors.Length; i++)
		{
			vColors[i] = m_TypedPowerData.m_WeaponFXColor;
		}
		vWeaponTrail._colors = vColors;

		// Each particle system of the glow starts with the same color.
		for (int i = 0; i < m_ParticleSystems.Length; i++)
		{
			var vParticleMain = m_ParticleSystems[i].main;
			vParticleMain.startColor = m_TypedPowerData.m_WeaponFXColor;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// FadeOut is given 2.
		if(m_LoopSFX != null)
			m_LoopSFX.FadeOut(2f);
	}
}
