/*
 * Casts the knights power. Cast reads the typed data and asks the caster to cast, with
 * UnleashPower as the callback. UnleashPower starts a looping sound, spawns the main effect and
 * hands itself to the OrderOfKnight component on that effect, which reads TypedPowerData and
 * Caster. It then attaches a weapon glow chosen by knight type, plays a casting effect on the
 * caster and adds a melee hit visual effect. ManagePowerDone only stops the looping sound.
 */
using UnityEngine;
using BelmeZa;

public class OrderOfTheKnightsCodePower : Power
{
    OrderOfTheKnightsCodeData mTypedPowerData;

    PlayingFX mOrderOfKnightFX;
    OrderOfKnight mOrderOfKnight;


	EFX m_CurrentWeaponFX;
	ParticleSystem[] m_ParticleSystems;
	PlayingFX m_WeaponFXGO;
	AudioObject m_LoopSFX;




    public OrderOfTheKnightsCodeData TypedPowerData
    {
        get { return mTypedPowerData; }
    }

    public CharacterController Caster
    {
        get { return mCaster; }
    }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as OrderOfTheKnightsCodeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {        
        base.UnleashPower();
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("MagicLoop02", 1.0f, 0.0f); 
        mOrderOfKnightFX = PlayPowerFX(mTypedPowerData.m_OrderOfTheKnight, mCaster.transform.position, Vector3.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		// The spawned effect must carry an OrderOfKnight component; calling Init on it starts the
		// knight sequence.
		mOrderOfKnight = (mOrderOfKnightFX.GetComponent<OrderOfKnight>());

        mOrderOfKnight.Init(this);

		// InitWeapon must come before SetWeaponFX, which spawns whatever m_CurrentWeaponFX holds.
		InitWeapon ();
		SetWeaponFX ();
		PlayBeamCasting ();

		AddEffect();
    }

	void PlayBeamCasting()
	{
		// The lifetime is the duration plus a fixed 2 seconds, used here in place of
		// m_WaitingTimeFadeParticules.
		PlayingFX casting = PlayPowerFX (mTypedPowerData.m_Beam_Casting_FX, mCaster.transform.position, Vector3.forward, GetDuration() + 2f, GetDuration());
		casting.SetParent(mCaster.transform);
	}

	void AddEffect()
	{
		MeleeHitVisualModifier meleeHitVisualModifier = mCaster.AddStatusEffect<MeleeHitVisualModifier>(mPowerData.PowerColor, true);

		MeleeHitVisualModifierEffectData meleeHitVisualModifierData = new MeleeHitVisualModifierEffectData();
		meleeHitVisualModifierData.m_Caster = mCaster;
		meleeHitVisualModifierData.m_Duration = GetDuration();
		meleeHitVisualModifierData.PoolName = "Power";
		meleeHitVisualModifierData.m_StatusClass = typeof(MeleeHitVisualModifier);
		meleeHitVisualModifierData.m_PowerColor = mPowerData.PowerColor;
		meleeHitVisualModifierData.m_PowerElement = mPowerData.m_PowerElement;
		
		meleeHitVisualModifier.Init(meleeHitVisualModifierData);

	}

	void SetWeaponFX()
	{
		Vector3 position = mCaster.GetWeaponBone().position;
		float lifetime = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		m_WeaponFXGO = PlayPowerFX(m_CurrentWeaponFX, position, Vector3.zero, lifetime, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);

		m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
		// Zeroing the local position and rotation snaps the glow onto the weapon bone after
		// parenting.
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

		MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
		if(trail != null){
			trail.enabled = true;
		}

		SetWeaponFXColor ();
	}




	void InitWeapon()
	{
		// A knight type with no case here leaves m_CurrentWeaponFX unchanged.
		switch (mCaster.GetKnightType())
		{
		case EKnightType.Clay:
			m_CurrentWeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Macy:
			m_CurrentWeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Aaron:
			m_CurrentWeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Lance:
			m_CurrentWeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
			break;
		case EKnightType.Axl:
			m_CurrentWeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
			break;
		}
	}


	void SetWeaponFXColor()
	{
		
		m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
		
		Color[] trailColors;
		MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
		// Particle colors change only inside this block, so a glow without a MeleeWeaponTrail
		// keeps all its original colors.
		if (trail != null) { 
			trailColors = trail._colors; 
			for(int i = 0; i < trailColors.Length; i++)
			{
				trailColors[i] = mTypedPowerData.m_WeaponFXColor; 
			}
			trail._colors = trailColors; 
			
			
			// get particles			
			for (int p = 0; p < m_ParticleSystems.Length; p++) {
				// MainModule is a struct, but its setters write straight to the particle system,
				// so the copy does not need to be stored back.
				ParticleSystem.MainModule easyPartColor = m_ParticleSystems[p].main;

				easyPartColor.startColor = mTypedPowerData.m_WeaponFXColor;
			}
		}
	}


	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}		
	}


}
