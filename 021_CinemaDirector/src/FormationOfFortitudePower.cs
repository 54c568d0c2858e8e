/*
 * Runs a power that places four clone effects in a formation around the caster and ends the power
 * once the last clone has faded. Cast reads the typed data and hands UnleashPower to the caster as
 * the callback. UnleashPower resets the per-cast lists, picks the clone asset from the knight
 * type, plays the activation sound and FX, and starts two coroutines: one fades the sound, the
 * other spawns the clones after a delay. Update keeps the clones' holder object on the caster.
 * ManagePowerDone stops the coroutines, pools the clones, destroys the holder and releases the
 * sound and FX references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using BelmeZa.Extension.Unity;

public class FormationOfFortitudePower : Power
{
    /// <summary>
    /// Number of clones spawned. m_ClonePosition in the data must hold at least this many offsets,
    /// because SpawnClones indexes it from 0 to NB_OF_CLONES - 1.
    /// </summary>
    private const int NB_OF_CLONES = 4;
    /// <summary>
    /// Seconds between UnleashPower and the creation of the clones.
    /// </summary>
    private const float ACTIVATION_FX_TIMING = 1.0f;
    private const float SPAWN_FX_LIFETIME = 3.0f;
	/// <summary>
	/// Passed as the last PlayFX argument for each spawn FX, alongside its 3-second lifetime.
	/// </summary>
	private const float SPAWN_FX_STAT_KILL_TIME = 1.0f;

    #region Attributes

    private FormationOfFortitudeData	m_TypedPowerData;
    /// <summary>
    /// Clone FX asset for the current cast, chosen by GetCloneType in UnleashPower.
    /// </summary>
    private RData						m_CurrentCloneToUse;

    /// <summary>
    /// Empty holder that parents every clone, so moving it moves the whole formation. It is null
    /// until SpawnClones runs and is nulled again in ManagePowerDone, which is what gates Update.
    /// </summary>
    private GameObject					m_KnightClone;

    private PlayingFX					m_ActivationFX;
    private List<PlayingFX>				m_SpawnFX;

    private AudioObject					m_AudioObj;

    /// <summary>
    /// Clone components in spawn order. Update only watches the last entry.
    /// </summary>
    private List<FormationOfFortitudeClone>	m_CloneRef;
    /// <summary>
    /// Makes sure ForcePowerDone is requested at most once per cast; reset in UnleashPower.
    /// </summary>
    private bool							m_IsForceDone;
    #endregion
    public override void            Cast()
    {
        // The as cast gives null if the specific data is of another type, and later accesses would
        // then fail.
        m_TypedPowerData	= mPowerData.SpecificData as FormationOfFortitudeData;

		mCaster.CastPower       ( mPowerData.PowerID                        ,
                                  UnleashPower );
    }

	/// <summary>
	/// Each frame after the clones exist, the holder copies the caster's position (not its
	/// rotation). When the last clone added reports its fade as done, the power activation manager
	/// is asked to end this power, once.
	/// </summary>
	void Update()
	{		
		if(m_KnightClone != null)
		{
			m_KnightClone.transform.position = mCaster.transform.position;
			if(m_CloneRef.Count > 0 && m_CloneRef[m_CloneRef.Count - 1].GetFadeDone() && !m_IsForceDone)
			{
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
				m_IsForceDone = true;
			}
		}
	}

    #region Current Power Yield

    public override void            UnleashPower()
    {
		base.UnleashPower();

        // Fresh lists per cast. ManagePowerDone clears the clone list and drops the spawn FX list.
        m_SpawnFX			= new List<PlayingFX>();
        m_CloneRef			= new List<FormationOfFortitudeClone>();

        m_TypedPowerData.m_Caster		= mCaster;
        m_CurrentCloneToUse				= GetCloneType();
        m_IsForceDone					= false;

        // The activation sound is parented to the caster. The completion callback clears
        // m_AudioObj so that the fade coroutine and ManagePowerDone stop touching a finished
        // sound.
        m_AudioObj		        = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent    ( m_TypedPowerData.m_ActivationSound, 
                                                                                                      mCaster.transform, 
                                                                                                      1 );

        if( m_AudioObj != null )
        {
            m_AudioObj.SetPlayingCompleteCallback( delegate(IAudioObject aAudioObject)
            {
                m_AudioObj = null;
            } );
        }

        StartCoroutine(WaitAndFadeSound());

        // The activation FX starts its fade this long before its lifetime ends. Example: duration
        // 10 and fade wait 2 give 8.
        float waitBeforeLoop				= GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules;
        m_ActivationFX					    = MonoSingleton<FXManager>.Instance.PlayFX	( m_TypedPowerData.m_ActivationFX,
                                                                                          mCaster.transform.position,
                                                                                          Vector3.zero,
                                                                                          GetDuration(),
                                                                                          "Power",
                                                                                          waitBeforeLoop);
        
        // Parenting makes the activation FX follow the caster after being spawned at the caster's
        // position.
        m_ActivationFX.transform.parent     = mCaster.transform;

        StartCoroutine(SpawnClones());

    }
	
	/// <summary>
	/// Waits until (duration - m_SoundFadeTime) has elapsed, then lowers the volume by deltaTime
	/// each frame, so a full-volume sound drops by about 1 per second.
	/// </summary>
	private IEnumerator WaitAndFadeSound()
	{
		float timer			= 0.0F;

		while( timer < GetDuration() - m_TypedPowerData.m_SoundFadeTime )
		{
			timer += Time.deltaTime;
			yield return 0;
		}

		timer								= 0.0F;

		// && binds tighter than ||, so the loop keeps going while the sound is still audible, or
		// until m_SoundFadeTime has passed, whichever lasts longer. Example: volume 1 and fade
		// time 0.5 give about one second of looping.
		while ( m_AudioObj != null && m_AudioObj.volume > 0.0f || timer < m_TypedPowerData.m_SoundFadeTime)
		{
			float deltaTime	= Time.deltaTime;
			timer			+= deltaTime;
			
			if( m_AudioObj != null )
			{
				m_AudioObj.volume	-= deltaTime;
			}

			yield return null;
		}
	}
	
    private IEnumerator SpawnClones()
    {
        yield return new WaitForSeconds(ACTIVATION_FX_TIMING); 

		// The holder is created at the caster's position; Update then keeps it there.
		m_KnightClone							= new GameObject("FormationOfFortitude");
		m_KnightClone.transform.localScale		= new Vector3(1,1,1);
		m_KnightClone.transform.position		= mCaster.transform.position;

		for (int i = 0; i < NB_OF_CLONES; i++)
        {
            // Each clone is spawned at the origin and then reparented. Its real placement comes
            // from the local offset m_ClonePosition[i] under the holder.
            PlayingFX cloneFX		        = MonoSingleton<FXManager>.Instance.PlayFX      ( m_CurrentCloneToUse,
                                                                                              Vector3.zero,
                                                                                              Vector3.zero,
                                                                                              GetDuration(),
                                                                                              "Power"
                                                                                            );

			cloneFX.transform.parent				= m_KnightClone.transform;
            cloneFX.transform.localPosition        = m_TypedPowerData.m_ClonePosition[i];

            // The clone prefab must carry a FormationOfFortitudeClone. Init gives it the shared
            // data, whose m_Caster was set in UnleashPower.
            FormationOfFortitudeClone clone			= cloneFX.GetComponent<FormationOfFortitudeClone>();
            clone.Init(m_TypedPowerData);
            m_CloneRef.Add(clone);

            // The spawn FX plays at the clone's world position and is parented to the clone, so it
            // moves with the formation.
            PlayingFX spawnFX   	        = MonoSingleton<FXManager>.Instance.PlayFX      ( m_TypedPowerData.m_SpawnFX,
																							  clone.transform.position,
                                                                                              Vector3.zero,
																						      SPAWN_FX_LIFETIME,
                                                                                              "Power",
                                                                                              SPAWN_FX_STAT_KILL_TIME
                                                                                            );

            spawnFX.transform.parent	= clone.transform;

            m_SpawnFX.Add(spawnFX);
        }
    }

    /// <summary>
    /// Maps the caster's knight type to its clone asset. Clay and any type not listed fall to the
    /// default case.
    /// </summary>
    private RData GetCloneType()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Macy:
                return m_TypedPowerData.m_MacyClones;
            case EKnightType.Aaron:
               return m_TypedPowerData.m_AaronClones;
            case EKnightType.Lance:
               return m_TypedPowerData.m_LanceClones;
            case EKnightType.Axl:
                return m_TypedPowerData.m_AxlClones;
            default:
                return m_TypedPowerData.m_ClayClones;
        }
    }

    #endregion

    #region End Current Power Yield

    protected override void     ManagePowerDone( bool aIsPowerCanceled )
    {
        StopAllCoroutines();

        // destroy objects created
        if (m_CloneRef != null)
        {
            for (int i = 0; i < m_CloneRef.Count; i++)
            {
                // The Unity object test skips clones already destroyed.
                if (m_CloneRef[i])
                {
                    m_CloneRef[i].ManagePowerDone(aIsPowerCanceled);
                    // Each clone goes back to the pool through the PlayingFX on its own object,
                    // after the clone has handled the end itself.
                    m_CloneRef[i].GetComponent<PlayingFX>().AddToPool();
                }
            }
            m_CloneRef.Clear();
        }

		if (m_KnightClone != null)
		{
			m_KnightClone.Destroy();
		}

        if ( m_AudioObj != null )
        {
            m_AudioObj.Stop();
            m_AudioObj = null;
        }

        // The activation and spawn FX are pooled only when the power is canceled. On a normal end
        // they are left to finish their own lifetimes.
        if (aIsPowerCanceled)
        {
            if (m_ActivationFX != null)
            {
                m_ActivationFX.AddToPool();
            }


            if (m_SpawnFX != null)
            {
                for (int i = 0; i < m_SpawnFX.Count; i++)
                {
                    if (m_SpawnFX[i])
                    {
                        m_SpawnFX[i].AddToPool();
                    }
                }
            }
        }

        // Dropping these references, and above all m_KnightClone, stops Update from moving or
        // checking anything until the next cast.
        m_SpawnFX           = null;
        m_ActivationFX      = null;
        m_KnightClone		= null;
    }

    #endregion
}
