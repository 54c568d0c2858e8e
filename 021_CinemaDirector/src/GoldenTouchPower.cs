/*
 * Turns the caster's weapon golden for the power's duration and gives the caster a status effect
 * that can drop memory bits on attack. UnleashPower finds the weapon trail, plays sounds, spawns
 * aura and floor impact effects parented to the caster, recolours the trail and installs the
 * effect. ManagePowerDone restores the trail colour and stops the looping sound. The saved base
 * colour and the trail script are the state shared between those two calls.
 */
using UnityEngine;
using BelmeZa;

public class GoldenTouchPower : Power
{
    private GoldenTouchData m_TypedPowerData;

	const string ACTIVATION_SFX = "ActivationSFX";
	const string LOOP_SFX		= "LoopSFX";

	/// <summary>
	/// Seconds over which the looping sound fades out when the power ends normally; a cancel stops
	/// it at once.
	/// </summary>
	const float SOUND_FADE_TIME_OFFSET = 1.0f;

	AudioObject m_AudioObj;
	
    private PlayingFX m_AuraFX;
	private PlayingFX m_WeaponImpactFX;

    private Color m_BaseTrailColor;
    private MeleeWeaponTrail m_TrailScript;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as GoldenTouchData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        GameObject lWeaponTrail = mCaster.KnightVisualRef.m_WeaponTrail;
        if (lWeaponTrail != null)
        {
            m_TrailScript = lWeaponTrail.GetComponent<MeleeWeaponTrail>();
        }

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, mCaster.transform);

		// Must run before ColorTrail, or the saved base colour would already be the golden one.
		GetBaseTrailColor();

        SpawnAura();

        ColorTrail();

        ApplyEffect();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        ResetTrailColor();
		
		if( m_AudioObj != null)
		{
			m_AudioObj.Stop(a_IsPowerCanceled ? 0 : SOUND_FADE_TIME_OFFSET);
		}
    }

    void SpawnAura()
    {
		m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform);
		
		if( m_AudioObj != null)
		{
			// Clears the field when the loop ends by itself, so ManagePowerDone does not stop a
			// sound that has already finished.
			m_AudioObj.SetPlayingCompleteCallback( delegate(IAudioObject aAudioObject)
			{
				m_AudioObj = null;
			});
		}

        float full_duration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;

        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, full_duration, GetDuration(), false);

        m_AuraFX.gameObject.transform.SetParent(mCaster.transform);

        m_WeaponImpactFX = PlayPowerFX(m_TypedPowerData.m_WeaponFloorImpactFX, mCaster.transform.position, Vector3.zero, full_duration, GetDuration(), false);
        m_WeaponImpactFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_WeaponFloorImpactFXColor);
        m_WeaponImpactFX.gameObject.transform.SetParent(mCaster.transform);
    }

    void GetBaseTrailColor()
    {
        if (m_TrailScript != null)
        {
            // Only the first trail colour is saved, and ResetTrailColor writes that one colour
            // back to every entry.
            m_BaseTrailColor = m_TrailScript._colors[0];
        }
    }

    void ResetTrailColor()
    {
        if (m_TrailScript != null)
        {
            Color[] lColors = m_TrailScript._colors;

            for (int i = 0; i < lColors.Length; ++i)
            {
                lColors[i] = m_BaseTrailColor;
            }

            m_TrailScript._colors = lColors;
        }
    }

    void ColorTrail()
    {
        if (m_TrailScript != null)
        {
            Color[] lColors = m_TrailScript._colors;

            for (int i = 0; i < lColors.Length; ++i)
            {
                lColors[i] = m_TypedPowerData.m_TrailColor;
            }

            m_TrailScript._colors = lColors;
        }
    }

    void ApplyEffect()
    {
        // Applied to the caster, not to enemies; its data is filled in only when the call returns
        // a component.
        MemoryBitsOnAttackEffect lMemoryBitsOnAttackEffect = mCaster.AddStatusEffect<MemoryBitsOnAttackEffect>(mPowerData.PowerColor, true);

        if (lMemoryBitsOnAttackEffect != null)
        {
            MemoryBitsOnAttackData lMemoryBitsOnAttackData = new MemoryBitsOnAttackData();
            lMemoryBitsOnAttackData.m_Caster = mCaster;
            lMemoryBitsOnAttackData.m_Duration = GetDuration();
            // The spawn chance is copied as set, while the enemy and boss drop quantities pass
            // through GetEffect first.
            lMemoryBitsOnAttackData.m_ChanceToSpawnBits = this.m_TypedPowerData.m_MemoryBitsDropPercent;
            lMemoryBitsOnAttackData.m_DropQtePercentEnemy = GetEffect(this.m_TypedPowerData.m_DropQtePercentEnemy);
            lMemoryBitsOnAttackData.m_DropQtePercentBoss = GetEffect(this.m_TypedPowerData.m_DropQtePercentBoss);
            lMemoryBitsOnAttackData.m_PowerColor = mPowerData.PowerColor;
            lMemoryBitsOnAttackData.m_PowerElement = mPowerData.m_PowerElement;
            lMemoryBitsOnAttackEffect.Init(lMemoryBitsOnAttackData);
        }
    }
}
