/*
 * After unleash, a coroutine plays the lion and generic cast FX with a sound and parents both to
 * the caster. It then picks a weapon glow FX by knight type, attaches it to the weapon bone and
 * tints it. After 1.2 s it adds a LionOfBraveryEffect carrying the multipliers. When the power
 * ends, that effect is ended and the sound is stopped on cancel or faded over 1 s otherwise.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class LionOfBraveryPower : Power 
{
	private LionOfBraveryData mTypedPowerData;
	private LionOfBraveryEffect m_LionOfBraveryEffect;
	private ParticleSystem[] m_ParticleSystems;
	private GameObject m_WeaponFXGO;
	private AudioObject m_AudioObj;
	private EFX m_CurrentWeapFX;

	public override void Cast() 
	{
		this.mTypedPowerData = (this.mPowerData.SpecificData as LionOfBraveryData);
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() 
	{
		base.UnleashPower();
		StartCoroutine(ActivatePower());
	}

	private IEnumerator ActivatePower()
	{
		// The FX lifetime is the duration plus the fade wait, e.g. 8 s + 1.5 s = 9.5 s.
		float realDuration = (GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules);
		GameObject lion = PlayPowerFX(mTypedPowerData.m_LionFX, 
			mCaster.transform.position,
			Vector3.zero,
			realDuration,
			GetDuration()).gameObject;
		FXStartColor genericCast = PlayPowerFX(mTypedPowerData.m_GenericRiseUpCastingFX, 
			mCaster.transform.position,
			Vector3.zero,
			realDuration, 
			GetDuration()).GetComponent<FXStartColor>();
		// The cast particle colors come from the data's list.
		genericCast.SetColor(mTypedPowerData.m_GenericRiseUpCastingColor);
		m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_LionOfBravery", lion.transform);
		// Clearing the field when the sound completes keeps ManagePowerDone from stopping a
		// finished audio object.
		if (m_AudioObj) m_AudioObj.SetPlayingCompleteCallback((aAudioObject) => {m_AudioObj = null; });
		// Parenting after spawning makes the lion and cast FX follow the caster.
		lion.transform.parent = mCaster.transform;
		genericCast.transform.parent = mCaster.transform;

		// InitWeapon must run first, because it picks m_CurrentWeapFX. For a knight type not in
		// the switch, the field keeps its earlier value.
		InitWeapon();
		SetWeaponFX();

		// The status effect starts 1.2 s after the FX, and its own duration of GetDuration()
		// counts from then.
		yield return new WaitForSeconds(1.2f);

		m_LionOfBraveryEffect = mCaster.AddStatusEffect<LionOfBraveryEffect>(mPowerData.PowerColor);
		if (m_LionOfBraveryEffect != null) {
			LionOfBraveryEffectData data = new LionOfBraveryEffectData();
			data.m_Duration = GetDuration();
			data.m_StatusClass = typeof(LionOfBraveryEffect);
			data.m_CriticalMultiplier = mTypedPowerData.m_CriticalMultiplier;
			data.m_DamageMultiplier = mTypedPowerData.m_DamageMultiplier;
			data.m_FlatBaseDamage = mTypedPowerData.m_FlatBaseDamage;
			// The buff targets the caster itself.
			data.m_Target = mCaster;
			//Data is sent in property panel
			data.m_PowerColor = mPowerData.PowerColor;
			data.m_PowerElement = mPowerData.m_PowerElement;
			m_LionOfBraveryEffect.Init (data);
		}
	}

	private void SetWeaponFX() 
	{
		Vector3 weaponPos = mCaster.GetWeaponBone().position;
		float realDuration = (GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules);

		m_WeaponFXGO = PlayPowerFX(m_CurrentWeapFX, 
			weaponPos, 
			Vector3.zero,
			realDuration,
			GetDuration()).gameObject;

		// Reparenting to the weapon bone and zeroing the local position and angles keep the glow
		// on the weapon as it moves.
		m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

		MeleeWeaponTrail meleeTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
		if (meleeTrail != null)
			meleeTrail.enabled = true;

		SetWeaponFXColor();
	}

	private void InitWeapon()
	{
		switch (mCaster.GetKnightType()) {
		case EKnightType.Clay :
			m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Macy :
			m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Aaron :
			m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Lance :
			m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Axl :
			m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW;
			break;
		}
	}

	private void SetWeaponFXColor()
	{
		m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();

		MeleeWeaponTrail meleeTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();

		// Particle start colors are tinted only when the FX has a MeleeWeaponTrail.
		if ( meleeTrail != null )
		{
			// Every trail color entry is overwritten with the weapon FX color and the array is
			// written back.
			Color[] trailColors = meleeTrail._colors;

			for( int i = 0; i < trailColors.Length; ++i )
			{
				trailColors[ i ] = mTypedPowerData.m_WeaponFXColor;
			}

			meleeTrail._colors = trailColors;

			for( int i = 0; i < m_ParticleSystems.Length; ++i )
			{
				ParticleSystem.MainModule particleMain = m_ParticleSystems[ i ].main;
				particleMain.startColor = mTypedPowerData.m_WeaponFXColor;
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		if (m_LionOfBraveryEffect != null) {
			m_LionOfBraveryEffect.EndEffect ();
			m_LionOfBraveryEffect = null;
		}

		// A cancel stops the sound at once; a normal end fades it over 1 s.
		if( a_IsPowerCanceled )
		{
			if(m_AudioObj) m_AudioObj.Stop();
		}
		else
			if(m_AudioObj) m_AudioObj.FadeOut(1f);
	}
}
