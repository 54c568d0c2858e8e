/*
 * Runs a power that buffs the caster for its duration and heals them after a short delay. Cast
 * picks a weapon glow by knight type and hands UnleashPower to the caster. UnleashPower starts the
 * activation and loop sounds, an aura parented to the caster, a coroutine that fades the loop
 * sound near the end, and PowerDelay. PowerDelay attaches and recolors the weapon glow, adds a
 * damage-reduction effect, a damage-dealt effect and a hit listener that spawns a poison effect on
 * each struck enemy, then heals after two seconds. ManagePowerDone removes the listener, stops
 * every coroutine and stops the loop sound.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class ChimeraOfCourtesyPower : Power
{	
	ChimeraOfCourtesyData mTypedPowerData;
	
	const string ACTIVATION_SFX = "ActivationSFX";
	const string LOOP_SFX = "LoopSFX";

	/// <summary>
	/// The loop sound starts fading this many seconds before the power duration ends.
	/// </summary>
	const float SOUND_FADE_TIME_OFFSET = 1.5f;
	/// <summary>
	/// Seconds between adding the buffs and the heal.
	/// </summary>
	const float HEALING_DELAY = 2f;

	PlayingFX m_ChimeraFX;
	/// <summary>
	/// Chosen by InitWeapon from the knight type and spawned by SetWeaponFX.
	/// </summary>
	EFX m_WeaponFX;
	PlayingFX m_WeaponFXGO;
	ParticleSystem[] m_ParticleSystems;
	AudioObject m_LoopSFX;

    public ChimeraOfCourtesyPower() { }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as ChimeraOfCourtesyData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);

        InitWeapon();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, mCaster.transform);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform);
        // The callback clears the reference when the sound finishes, so FadeAuraSFX and
        // ManagePowerDone skip it.
        m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => 
		{
			m_LoopSFX = null;
		});

		SpawnFX();
        StartCoroutine(FadeAuraSFX());

        StartCoroutine(PowerDelay());
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnAttack;
        }

        // This also cancels PowerDelay, so a power that ends less than two seconds after unleash
        // never heals; it also halts any fade in progress.
        StopAllCoroutines();

		if(m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}
    }

	IEnumerator FadeAuraSFX()
	{
		// With a 10 s duration the fade starts at 8.5 s. Lowering the volume by deltaTime each
		// frame takes a volume of 1 to 0 in about one second.
		yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);
		while(m_LoopSFX != null && m_LoopSFX.volume > 0)
		{
			m_LoopSFX.volume -= Time.deltaTime;
			yield return null;
		}
	}
	
	void SpawnFX()
	{
		// The aura outlives the power by the particle fade wait so it has time to fade out.
		float duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		m_ChimeraFX = PlayPowerFX(mTypedPowerData.m_ChimeraFX, mCaster.transform.position, Vector3.zero, duration, GetDuration());
		m_ChimeraFX.gameObject.transform.SetParent(mCaster.transform);
	}

    IEnumerator PowerDelay()
	{
		//spawn weapon FX parented to the player weapon
		SetWeaponFX();

		//add the poison status effect
        AddBuffs();

		yield return new WaitForSeconds(HEALING_DELAY);

		//heal the knight
		HealKnight();
	}

    void HealKnight()
    {
        HealEffectData healingPower = new HealEffectData(mTypedPowerData.m_HealingPercentage, 1f, 0f);
        healingPower.m_PowerElement = mPowerData.m_PowerElement;
        healingPower.m_PowerColor = mPowerData.PowerColor;

        mCaster.Heal(healingPower);
    }
    
	void SetWeaponFX()
	{
		Vector3 pos = mCaster.GetWeaponBone().position;
		m_WeaponFXGO = PlayPowerFX(m_WeaponFX, pos, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
		// Parenting to the weapon bone and zeroing the local transform makes the glow sit exactly
		// on the weapon and follow it.
		m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
		
		// Aaron's glow gets no trail enabled, and the same check in SetWeaponFXColor skips its
		// trail colors.
		if(mCaster.GetKnightType() != EKnightType.Aaron)
		{
			m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
		}
		
		SetWeaponFXColor();
	}
	
	void InitWeapon()
	{
		// A knight type not listed here leaves m_WeaponFX unchanged.
		switch( mCaster.GetKnightType() )
		{
		case EKnightType.Clay:
            m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
            break;
        case EKnightType.Macy:
			m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
			break;
        case EKnightType.Aaron:
			m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
			break;
        case EKnightType.Lance:
			m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
			break;
        case EKnightType.Axl:
			m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
            break;
        }
    }
	
	void SetWeaponFXColor()
	{
		m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
		
		if( mCaster.GetKnightType() != EKnightType.Aaron )
		{
			MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
			Color[] colors = trail._colors;
			
			// Every trail color becomes the data's weapon color, and the array is assigned back to
			// the trail.
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = mTypedPowerData.m_WeaponFXColor; 
			}

			trail._colors = colors;
		}
		
		// Each child particle system's start color is set to the same weapon color.
		for (int i = 0; i < m_ParticleSystems.Length; i++)
		{  
			ParticleSystem.MainModule main = m_ParticleSystems[i].main;

			// Color
			main.startColor = mTypedPowerData.m_WeaponFXColor;
		}
	}

    void AddBuffs()
    {
		// Paired with the removal in ManagePowerDone, so every enemy hit while the power is active
		// gets a poison effect.
		mCaster.OnHitEnemy += OnAttack;

        // Each status effect is configured only if AddStatusEffect returns one, and both last for
        // the power duration.
        ReceivedDamageModifierEffect reductionStatusEffect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, true);
        if (reductionStatusEffect != null)
        {
            ReceivedDamageModifierEffectData StatusEffectData = new ReceivedDamageModifierEffectData();
            StatusEffectData.m_Caster = mCaster;
            StatusEffectData.m_Duration = GetDuration();
            StatusEffectData.m_PowerColor = mPowerData.PowerColor;
            // The reduction is the data's defense boost, scaled by PowerUtil for the power color.
            StatusEffectData.DamageReduction = PowerUtil.GetEffect(mTypedPowerData.m_DefenseBoost, mPowerData.PowerColor);
            StatusEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            StatusEffectData.m_PowerElement = mPowerData.m_PowerElement;
            reductionStatusEffect.Init(StatusEffectData);
        }

		DamageDealtModifier poisonStatusEffect = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);
		if(poisonStatusEffect!=null)
		{
			DamageDealtModifierEffectData StatusEffectData = new DamageDealtModifierEffectData();
			StatusEffectData.m_Duration = GetDuration();
			StatusEffectData.m_PowerColor = mPowerData.PowerColor;
			StatusEffectData.m_FlatDamage = mTypedPowerData.m_PoisonFlatDamage;
			StatusEffectData.DamageMultiplier = mTypedPowerData.m_PoisonAttackBoost;
			StatusEffectData.m_Caster = mCaster;
			StatusEffectData.m_StatusClass = typeof(DamageDealtModifier);
			StatusEffectData.m_PowerElement = mPowerData.m_PowerElement;
			poisonStatusEffect.Init( StatusEffectData );
		}
    }

    void OnAttack(GameObject a_HitableObject, HitData aDamage)
    {
		// The poison effect lasts for the time left on the active power, so it ends about when the
		// power does.
		float remainingTime = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
		Vector3 v_pos = a_HitableObject.GetComponent<EnemyController>().VisualReference.HitFXParent.position;
        PlayPowerFX(mTypedPowerData.m_PoisonFX, v_pos, Vector3.zero, remainingTime, -1f);
    }
}
