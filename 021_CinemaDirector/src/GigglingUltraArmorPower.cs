/*
 * Runs a shield power that keeps armor elements orbiting near the caster and spends one element
 * for each hit the caster takes. Cast passes UnleashPower to the caster as a callback.
 * UnleashPower subscribes to the caster's hits and starts a coroutine that spawns the elements one
 * at a time, spaced evenly by angle. Once spawning is finished, each hit tries to confuse the
 * hitter and, if that succeeds, stops the next element in spawn order. ManagePowerDone
 * unsubscribes, then either pools everything at once or lets the unspent elements slow down and
 * fade before pooling.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class GigglingUltraArmorPower : Power
{
	/// <summary>
	/// Coroutine name used to stop and start CreateElementList, because StopCoroutine(string) only
	/// stops coroutines that were started with the same string.
	/// </summary>
	private const string CREATE_ELEMENT_LIST_ID = "CreateElementList";
    
	private GigglingUltraArmorData mTypedPowerData;
	
	private List<GigglingUltraArmorElement> m_ElementList;
	
	/// <summary>
	/// Number of elements already spent by hits, which is also the index of the next element to
	/// stop; StopAllElements starts from it.
	/// </summary>
	private int m_ElementCount;
	
	/// <summary>
	/// Set once every element is spent, so ManagePowerDone takes the canceled path and pools at
	/// once.
	/// </summary>
	private bool m_IsDoneForced;
	
	/// <summary>
	/// Hits are ignored until the last element exists, so every index up to the configured count is
	/// valid when hits spend elements.
	/// </summary>
	private bool m_IsSpawnDone;
	
	/// <summary>
	/// Cleared by the completion callback, so ManagePowerDone only stops a sound that is still
	/// playing.
	/// </summary>
	private AudioObject m_RevolutionAudioObj;

	public GigglingUltraArmorPower()
	{}
	
	public override void Cast()
	{		
		// mTypedPowerData is set only here and read by every later method.
		mTypedPowerData = mPowerData.SpecificData as GigglingUltraArmorData;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
		
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		// The hit subscription is removed in ManagePowerDone. The counters and flags are reset
		// each time the power is unleashed.
		mCaster.OnReceiveHit += OnCasterReceiveHit;
		m_ElementCount = 0;
		m_IsSpawnDone = false;
		m_IsDoneForced = false;
		
		PlayPowerFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position + mCaster.transform.up + Vector3.forward, Vector3.zero, mTypedPowerData.m_ActivateFxDuration, -1f);
		
		m_ElementList = new List<GigglingUltraArmorElement>();
		
		m_RevolutionAudioObj = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_RevolutionSFXLinkage);
		
		if(m_RevolutionAudioObj != null)
		{
			m_RevolutionAudioObj.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
			{
            	m_RevolutionAudioObj = null;
			});
		}
		
		// Stopping before starting means a repeated unleash runs a single spawn loop on the new
		// list.
		StopCoroutine(CREATE_ELEMENT_LIST_ID);
		StartCoroutine(CREATE_ELEMENT_LIST_ID);
	}
	private IEnumerator CreateElementList() 
	{
		// Example: with 4 elements, each new element waits until the previous one has turned 90
		// degrees.
		float angleNeeded = 360f / mTypedPowerData.m_ElementCount;
		for(int i = mTypedPowerData.m_ElementCount; i > 0; --i)
		{
            m_ElementList.Add(CreateElement());
			// The last element does not wait, so m_IsSpawnDone is set as soon as it is added.
			if( i > 1 )
			{
				while(m_ElementList[m_ElementList.Count - 1].Angle < angleNeeded)
				{
					yield return new WaitForSeconds(mTypedPowerData.m_ElementRevolutionTick);
				}
            }
		}
		
		m_IsSpawnDone = true;
	}
	
	
	private GigglingUltraArmorElement CreateElement()
	{
		// The element is placed m_ElementVectorDistance to the left of this object's transform.
		// Its FX lifetime is the power duration plus the fade wait.
		var tempPos = transform.position - transform.right * mTypedPowerData.m_ElementVectorDistance;
                
		PlayingFX element = PlayPowerFX(mTypedPowerData.m_ElementFx, tempPos, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		
		GigglingUltraArmorElement armorElement = element.GetComponent<GigglingUltraArmorElement>();
		
        armorElement.Init(mTypedPowerData, mCaster.transform);
        armorElement.StartRevolution();
            
		return armorElement;
	}
	
	private void OnCasterReceiveHit(HitData aHitData)
	{
		if(m_IsSpawnDone)
		{
			// When GetCrowdControlled returns false the handler returns, so that hit spends no
			// element and plays no effect.
			if(!aHitData.Hitter.GetCrowdControlled(new CrowdControlledInfo(mTypedPowerData.m_BehaviorId, typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, mPowerData.PowerColor, GetEffect(mTypedPowerData.m_ConfuseDuration), EFX.CONFUSED_ICON)))
			{
				return;
			}
			
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitSFXLinkage, aHitData.Hitter.transform.position, 0f, 500f);
			PlayPowerFX(mTypedPowerData.m_ImpactFx, aHitData.Hitter.transform.position, Vector3.forward, mTypedPowerData.m_ImpactFxDuration, -1f);
			
			// The spent element stops revolving and emitting, but it stays in the list until
			// AddToPool.
			var CurrentDisk = m_ElementList[m_ElementCount].gameObject;
			m_ElementList[m_ElementCount].StopRevolution();
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(CurrentDisk);
			 
			++m_ElementCount;
			
			if(m_ElementCount >= mTypedPowerData.m_ElementCount)
			{
				m_IsDoneForced = true;
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{		
		// A forced end skips the fade because no unspent elements remain.
		if(m_IsDoneForced)
		{
			a_IsPowerCanceled = true;
		}
		
		if(mCaster != null)
		{
			mCaster.OnReceiveHit -= OnCasterReceiveHit;
		}
		
		StopAllCoroutines();
		
		if(m_RevolutionAudioObj != null)
		{
			m_RevolutionAudioObj.Stop();
			m_RevolutionAudioObj = null;
		}
		
		if(a_IsPowerCanceled)
		{
			AddToPool();
		}
        else
        {
            // WaitUntilDone runs on the CoroutineManager singleton, so StopAllCoroutines above
            // cannot stop it.
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
			
			StopAllElements();
        }
	}
    
    private IEnumerator WaitUntilDone()
    {
		float time = 0;
		
		// Adds up frame time until m_WaitingTimeFadeParticules has passed, then pools every
		// element.
		while(time < mTypedPowerData.m_WaitingTimeFadeParticules)
		{
			time += Time.deltaTime;
			yield return 0;	
		}
			
		AddToPool();
    }
	
	private void StopAllElements()
	{
		if(m_ElementList != null)
		{
			var elementCount = m_ElementList.Count;
			
			// Skips elements already stopped by hits. The remaining elements have their emitter
			// time set to m_ElementEmiterResetAt, then slow down and stop emitting.
			for(int i = m_ElementCount; i < elementCount; ++i)
			{
				var currentElement = m_ElementList[i].gameObject;

                MonoSingleton<FXManager>.Instance.SetTimeParticleEmitters(currentElement, mTypedPowerData.m_ElementEmiterResetAt);
                
				m_ElementList[i].Decelerate();
				
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(currentElement);
			}
		}
	}
	
	private void AddToPool()
	{
		if(m_ElementList != null)
		{
			var elementCount = m_ElementList.Count;
			
			// Stops and pools every element in the list, spent or not, through the PlayingFX each
			// one was spawned as.
			for(int i = 0; i < elementCount; ++i)
			{
				m_ElementList[i].StopAll();					
				var playingFx = m_ElementList[i].gameObject.GetComponent<PlayingFX>();
				if( playingFx != null )
				{
					playingFx.AddToPool();
					playingFx = null;
				}
			}
		}
	}
}
