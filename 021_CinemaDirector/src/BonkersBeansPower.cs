/*
 * Spawns a set of collectable beans around the caster and turns each pickup into healing and haste
 * on the caster. Each Bean waits a random delay, falls with growing speed to the caster's height,
 * raises OnGrounded, then checks each frame for the caster coming within range and raises
 * OnCollision. BonkersBeansPower listens to both events, counts pickups and forces the power done
 * once all of them are taken. At the end it returns the beans to the pool, right away when
 * cancelled or fully collected, or after a fade wait otherwise.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bean : UnityBehaviour, IPoolableObject
{
	#region Events
	public event System.Action<Bean> OnGrounded;
	public event System.Action<Bean> OnCollision;
	#endregion
		
	#region Members
	public ParticleSystem m_FloorAnimation;
	public ParticleSystem m_BeanAnimation;
	[HideInInspector]
	public bool m_IsCollected;
	
	/// <summary>
	/// Per-frame vertical step. It starts at 0 and grows more negative each frame, so the fall
	/// speeds up.
	/// </summary>
	private float m_CurrentY;
	private float m_NeededY;
	
	private float m_NeededDistance;
	private float m_StateInDelay;
	
	private CharacterController m_Caster;
	private BonkersBeansData mTypedPowerData = null;
	#endregion
	
	#region Public Methods
	public void Init (BonkersBeansData a_TypedPowerData,CharacterController a_Caster ,float a_NeededY, float a_NeededDistance, float a_StateInDelay)
	{
		// Stops any coroutines left from a previous use of this pooled bean before starting again.
		StopAll();
		
		mTypedPowerData = a_TypedPowerData;
		m_Caster = a_Caster;
		m_NeededY = a_NeededY;
		m_NeededDistance = a_NeededDistance;
		m_StateInDelay = a_StateInDelay;
		m_CurrentY = 0;
		
		StopCoroutine("StateIn");
		StartCoroutine("StateIn");
	}
	#endregion
	
	#region Private Methods
	IEnumerator StateIn ()
	{
		float waitingTime = 0;
		while(waitingTime < m_StateInDelay)
		{
			waitingTime += Time.deltaTime;
			yield return 0;
		}
		m_BeanAnimation.gameObject.SetActive (true);
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_SFXFallingLinkage, transform.position);
		
		while(transform.position.y >= m_NeededY)
		{
			// Subtracts deltaTime from the step each frame. At 60 fps the offsets run about
			// -0.017, -0.033, -0.05, so the drop accelerates.
			m_CurrentY -= Time.deltaTime;
			transform.position = new Vector3(transform.position.x, transform.position.y + m_CurrentY , transform.position.z);
			// Clamps to the target height so the bean never ends below it.
			if(transform.position.y < m_NeededY)
			{
				transform.position = new Vector3(transform.position.x, m_NeededY , transform.position.z);
				break;
			}
			yield return null;
		}
		
		m_FloorAnimation.gameObject.SetActive(true);
		
		// Starts the floor particles at the bean animation's current time so that both effects
		// line up.
		MonoSingleton<FXManager>.Instance.SetTimeParticleEmitters (m_FloorAnimation.gameObject, m_BeanAnimation.time);
		

		if(OnGrounded != null)
			OnGrounded(this);
		
		StopCoroutine("StateIdle");
		StartCoroutine("StateIdle");
	}
	
	IEnumerator StateIdle ()
	{
		bool collided = false;
		// Checks the distance only after yielding, so pickup is tested from the next frame on, and
		// OnCollision is raised at most once per StateIn run.
		while(!collided)
		{
			yield return 0;
			if(m_NeededDistance >= Vector3.Distance(transform.position, m_Caster.transform.position))
				collided = true;
		}
		
		if(OnCollision != null)
			OnCollision(this);
	}
	
	#endregion
	
	#region IPoolableObject implementation
	public void OnEnterPool ()
	{
		m_BeanAnimation.gameObject.SetActive (false);
		m_FloorAnimation.gameObject.SetActive(false);
	}
	
	public void OnExitPool ()
	{
		// Clears the pickup flag so a reused bean can fade again in CollectableDisappear.
		m_IsCollected = false;
	}
	
	public void StopAll()
	{
		StopCoroutine("StateIn");
		StopCoroutine("StateIdle");
	}
	#endregion
}

public class BonkersBeansPower : Power
{
	private BonkersBeansData mTypedPowerData = null;
	
	private List<PlayingFX> m_CollectableList;
	
	private int m_CollectedCount;
	/// <summary>
	/// Set when every bean has been collected, so ManagePowerDone pools the beans right away
	/// instead of fading them.
	/// </summary>
	private bool m_IsForcedClosed;
	
	#region Override Methods
	/// <summary>
	/// gets the Caster and sets up the power to be casted
	/// </summary>
	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as BonkersBeansData;
		// Set FX and castingAnimation
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		
		m_CollectedCount = 0;
		m_IsForcedClosed = false;
		
		CreateCollectable ();
	}
	
	
	private void CreateCollectable()
	{ 
		m_CollectableList = new List<PlayingFX>(); 
		// Asks for m_DropQuantity spots between the minimum and maximum distance at m_YDistance.
		// The loop uses the returned array's length for its count.
		Vector3[] positions = CombatEnemyUtil.GetPositionInCircleSlices(
			mCaster.transform.position,
			mTypedPowerData.m_DropQuantity,
			mTypedPowerData.m_MinDistance,
			mTypedPowerData.m_MaxDistance,
			mTypedPowerData.m_YDistance,
			true);
		
		for(int i=0;i<positions.Length;i++)
		{	
			m_CollectableList.Add(PlayPowerFX(mTypedPowerData.m_FX_Collectable, positions[i], Vector3.forward, 0));
			
			m_CollectableList[i].transform.eulerAngles = mTypedPowerData.m_CollectableRotation;
			
			Bean tempScript = m_CollectableList[i].GetComponent<Bean>();
			tempScript.OnGrounded += OnCollectableGrounded;
			tempScript.OnCollision += OnCollectableCollision;
			
			float delay = Random.Range(mTypedPowerData.m_MinStateInDelay, mTypedPowerData.m_MaxStateInDelay);
			// The caster's current y is the landing height, and the random delay makes the beans
			// drop at staggered times.
			tempScript.Init(mTypedPowerData, mCaster , mCaster.gameObject.transform.position.y, mTypedPowerData.m_CollectDistance, delay);
		}

		
	}
	
	#region Events
	
	private void OnCollectableGrounded(Bean a_Collectable)
	{
		a_Collectable.OnGrounded -= OnCollectableGrounded;
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_SFXGroundedLinkage, a_Collectable.transform.position);
	}
	
	private void CollectableDisappear(GameObject a_Collectable)
	{
		Bean collectable = a_Collectable.GetComponent<Bean>() as Bean;
		collectable.StopAll();
		// The m_IsCollected guard makes the emitters stop only once per bean, even if it is made
		// to disappear both on pickup and at power end.
		if(!collectable.m_IsCollected)
		{
			collectable.m_IsCollected = true;
			
			MonoSingleton<FXManager>.Instance.SetTimeParticleEmitters(a_Collectable,0);
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(a_Collectable);
		}
	}
	
	private void OnCollectableCollision(Bean a_Collectable)
	{
		a_Collectable.OnGrounded -= OnCollectableGrounded;
		a_Collectable.OnCollision -= OnCollectableCollision;
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_SFXCollectedLinkage, a_Collectable.transform.position);
		
		CollectableDisappear(a_Collectable.gameObject);
		AddHealEffect(mCaster);
		AddSpeedEffect(mCaster);
		
		m_CollectedCount++;
		
		// When the count reaches m_DropQuantity the power is forced done. For example, with 5
		// beans the fifth pickup ends it.
		if(m_CollectedCount >= mTypedPowerData.m_DropQuantity)
		{
			m_IsForcedClosed = true;
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
	}
	#endregion

	private void AddHealEffect(CharacterController aCharacter)
	{
		HealEffect healEffect = aCharacter.GetComponent<HealEffect>();
		// A heal effect from this same caster is reset rather than stacked. Otherwise a new one is
		// added and set up from the power data.
		if(healEffect != null
			&& healEffect.Caster == mCaster.gameObject)
		{
			healEffect.Reset();
		}
		else
		{
			healEffect = aCharacter.AddStatusEffect<HealEffect>(mPowerData.PowerColor, false);
			if(healEffect != null)
			{
				HealEffectData newData = new HealEffectData(GetEffect(mTypedPowerData.m_RegenRatio));
				newData.m_Duration = mTypedPowerData.m_EffectDuration;
				newData.m_Tick = mTypedPowerData.m_RegenFrequency;
				newData.m_Caster = mCaster;
				newData.m_StatusClass = typeof(HealEffect);
				newData.m_PowerColor = mPowerData.PowerColor;
				newData.m_PowerElement = mPowerData.m_PowerElement;
				healEffect.Init(newData);
			}
		}
	}

	private void AddSpeedEffect(CharacterController aCharacter)
	{
		HasteEffect hasteEffect = aCharacter.GetComponent<HasteEffect>();
		// Same rule as the heal: reset this caster's existing haste, otherwise add and set up a
		// new one.
		if(hasteEffect != null
			&& hasteEffect.Caster == mCaster.gameObject)
		{
			hasteEffect.Reset();
		}
		else
		{
			hasteEffect = aCharacter.AddStatusEffect<HasteEffect>(mPowerData.PowerColor, false);
			if(hasteEffect != null)
			{
				HasteEffectData hasteEffectData = new HasteEffectData();
				hasteEffectData.m_Duration = mTypedPowerData.m_EffectDuration;
				hasteEffectData.m_SpeedMultiplier = GetEffect(mTypedPowerData.m_SpeedRatio);
				hasteEffectData.m_Target = mCaster;
				hasteEffectData.m_Caster = mCaster;
				hasteEffectData.m_StatusClass = typeof(HasteEffect);
				hasteEffectData.m_PowerColor = mPowerData.PowerColor;
				hasteEffectData.m_PowerElement = mPowerData.m_PowerElement;
				hasteEffect.Init(hasteEffectData);
			}
		}
	}
	
	private void AddToPoolFx()
	{
		if(m_CollectableList != null)
		{
			while(m_CollectableList.Count > 0)
			{
				PlayingFX fx = m_CollectableList[0];
				Bean tempCollectable = fx.GetComponent<Bean>();
				// Handlers are removed before pooling so that a reused bean does not call back
				// into this power.
				tempCollectable.OnGrounded -= OnCollectableGrounded;
				tempCollectable.OnCollision -= OnCollectableCollision;
				
				if(fx != null)
				{
					fx.AddToPool();
					
					fx = null;
				}
				// Removes from the front until the list is empty, then drops the list so a later
				// cast builds a new one.
				m_CollectableList.RemoveAt(0);
				
				fx = null;
				tempCollectable = null;
				
			}
			m_CollectableList = null;
		}
	}
	override protected void ManagePowerDone(
		bool a_IsPowerCanceled)
	{
		// Cancelled or fully collected: the beans are pooled at once. Otherwise every remaining
		// bean fades first and pooling waits for WaitUntilDone.
		if(a_IsPowerCanceled || m_IsForcedClosed)
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			AddToPoolFx();
		}
		else
		{	
			if(m_CollectableList != null)
			{	
				for(int i=0,j = m_CollectableList.Count;i<j;i++)
				{
					CollectableDisappear(m_CollectableList[i].gameObject);
				}
			}

			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			// Runs on the shared CoroutineManager rather than on this component, and pools the
			// beans after m_WaitingTimeFadeParticules seconds.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
		}
	}
	
	IEnumerator WaitUntilDone()
	{
		if(mTypedPowerData != null)
		{
			yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);
			AddToPoolFx();
		}
	}
	#endregion	
}
