/*
 * Casts quicksand under the enemy closest to the caster, or under the caster if there is none.
 * UnleashPower plays the activation and ground-strike FX, snaps the target and caster positions to
 * the ground height found by a raycast, and spawns the puddle carried by the activation FX. It
 * then starts a loop sound. ManagePowerDone stops that sound and uninitialises the puddle, telling
 * it whether the power was cancelled.
 */
using UnityEngine;
using BelmeZa;

public class QuicksandPower : Power
{
    public const string ACTIVATION_SFX = "Power_Quicksand";
    public const string IMPACT_SFX = "Power_Quicksand_Impact";
    public const string LOOP_SFX = "Power_Quicksand_Loop";


    private QuicksandData m_TypedPowerData;

    private PlayingFX m_ActivateFX;

	private PlayingFX m_GenericGroundStrikeFX;

    private QuicksandPuddle m_Quicksand;

    private AudioObject   m_LoopSFX = null;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as QuicksandData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	override public void UnleashPower()
	{
		base.UnleashPower();
		
		Vector3 caster_pos = mCaster.transform.position;
		// Both positions start at the caster, so with no enemy the puddle is placed on the caster.
		Vector3 char_pos = caster_pos;

		CharacterController t_Target = CombatEnemyUtil.GetClosestEnemy(mCaster.gameObject.transform.position);
		
		if (null != t_Target)
		{
			char_pos = t_Target.transform.position;
		}


		// Both FX live for the power duration plus the particle fade time.
		m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_FX_Activate, char_pos, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		m_GenericGroundStrikeFX = PlayPowerFX(m_TypedPowerData.m_FX_GenericGroundStrike, char_pos, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_GenericGroundStrikeFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_Color_GenericGroundStrike);
	

        // The ray is cast downward from 1 unit above the target and hits only ground. On a miss,
        // hit.point stays zero and both heights become 0.1.
        Ray ray = new Ray(char_pos + Vector3.up, -Vector3.up);
        RaycastHit hit;
        Physics.Raycast(ray, out hit, m_TypedPowerData.m_RaycastDistance, (int)LayerMaskConstants.GROUND);
        
        char_pos.y = hit.point.y + 0.1f;
        // The caster position takes the ground height found under the target, not under the
        // caster.
        caster_pos.y = hit.point.y + 0.1f;
		
		// The puddle component is part of the activation FX object, so the FX must be played
		// before Spawn.
		m_Quicksand = m_ActivateFX.GetComponent<QuicksandPuddle>();
        m_Quicksand.Spawn(char_pos, caster_pos, mCaster);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP_SFX, base.transform.position, 0, 500);

        if (m_LoopSFX != null)
        {
            // Clears the field when the loop ends, so ManagePowerDone only stops a sound still
            // playing.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LoopSFX = null;
            });
        }
	}
    
	override protected void ManagePowerDone(bool aIsPowerCanceled)
	{
        if (m_LoopSFX)
        {
            m_LoopSFX.Stop();
        }

        // Null if UnleashPower never ran.
        if (m_Quicksand != null)
		    m_Quicksand.Uninit(aIsPowerCanceled);
	}
}
