/*
 * Grants the caster a timed damage-reduction buff and surrounds them with a damaging aura. Cast
 * stores the typed data and hands UnleashPower to the caster as the callback. UnleashPower then
 * runs SpawnFX, DefenseBuff and InitAura in that order, because InitAura reads the collider and
 * EffectZone from the aura FX that SpawnFX creates. ManagePowerDone disables that zone and stops
 * the looping sound.
 */
using UnityEngine;
using BelmeZa;

//**************************************
//  MagicAntiEvilUltraArmorUpgradePower
//**************************************
//  - Specific Magic anti evil ultra armor upgrade power data
//	- Magic Power template. General group Power Cast
//
public class MagicAntiEvilUltraArmorUpgradePower : Power
{
	private const float SOUND_FADE_TIME_OFFSET			 = 1.5f;
	private const float DOT_FX_DURATION					 = 1f;
	private const string LOOP_SFX						 = "LoopSFX";
	private const string DOT_SFX						 = "DotSFX";

    private MagicAntiEvilUltraArmorUpgradeData mTypedPowerData;

	private PlayingFX			 m_AuraFX				 = null;
	private AudioObject			 m_AuraSFX				 = null;
	private SphereCollider		 m_SphereCollider		 = null;
	private	EffectZone			 m_EffectZone			 = null;

	public override void Cast()
	{
        // Cast must run first, since every later method reads mTypedPowerData, which is null when
        // SpecificData holds another data type.
        mTypedPowerData = mPowerData.SpecificData as MagicAntiEvilUltraArmorUpgradeData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);	
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		SpawnFX();

		DefenseBuff();
		InitAura();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();

		if(m_EffectZone != null)
		{
			m_EffectZone.enabled = false;
		}

		if(m_AuraSFX != null)
		{
			m_AuraSFX.Stop();
            m_AuraSFX = null;
            
		}
	}

	private void SpawnFX()
	{
			// The FX outlives the power by the fade wait: a duration of 8 and a fade of 2 give a
			// destroy time of 10 seconds.
			float destroyTime = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
			m_AuraFX = PlayPowerFX(mTypedPowerData.m_AuraFX , mCaster.transform.position , Vector3.zero , destroyTime , GetDuration() , false);
			m_AuraFX.transform.parent = mCaster.transform;

			m_EffectZone = m_AuraFX.GetComponent<EffectZone>();
			m_EffectZone.enabled = true;

			m_AuraSFX = GameAudioManager.Instance.Play3DSoundWithParent (LOOP_SFX, mCaster.transform,1.0f,0.0f);

			if (m_AuraSFX != null) 
			{
				// Clearing the field when the loop ends lets ManagePowerDone skip stopping a sound
				// that has already finished.
				m_AuraSFX.SetPlayingCompleteCallback (delegate(IAudioObject aAudioObject)
		        {
					m_AuraSFX = null;
		        });
			}
	}

	private void DefenseBuff()
	{
		ReceivedDamageModifierEffect modifierBuff = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);

        // AddStatusEffect can return null; then no buff is applied, but the aura still starts.
        if( modifierBuff != null)
        {
		    ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
		    data.m_Caster = mCaster;
		    data.m_Duration = GetDuration();
		    data.DamageReduction = GetEffect(mTypedPowerData.m_DefenseBonus);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
		    modifierBuff.Init(data);
        }
	}

	private void InitAura()
	{
		m_SphereCollider = m_AuraFX.GetComponent<SphereCollider>();
		// m_AuraRadius is halved, so it acts as a diameter: a value of 6 gives a collider radius
		// of 3.
		m_SphereCollider.radius = mTypedPowerData.m_AuraRadius/2;
		m_SphereCollider.enabled = true;

		var damage = new HitData(mTypedPowerData.m_FlatBaseDamage , mCaster , mPowerData.m_PowerElement)
		{
			AttackPowerPercent = mTypedPowerData.m_AuraAPModifier,
			PowerColor = mTypedPowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.WEAK,
			FxPoolName = "Power",
			HitSoundName = DOT_SFX
		};

		// The zone receives the hit wrapped in damage-over-time data, with m_AuraDamageDelay as
		// its hit frequency and DamageOverTimeEffect as the status type.
		var auraHitData = new DamageOverTimeData
		{
			HitFrequency = mTypedPowerData.m_AuraDamageDelay,
			m_HitData = damage,
            m_PowerColor = mPowerData.PowerColor,
			m_StatusClass = typeof(DamageOverTimeEffect)
		};

		m_EffectZone.AddStatus(auraHitData);
	}
}
