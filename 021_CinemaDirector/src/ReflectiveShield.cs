/*
 * Moves a shield effect with a knight and reflects projectiles that touch it. Init kills
 * projectiles already inside it and subscribes to power-end events so the shield sound stops. Each
 * bounce pushes the projectile outward and plays a brief flash and shrink. Pool enter and exit add
 * and remove the collision handler, and pool entry and destroy drop the power events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ReflectiveShield : MonoBehaviour,IPoolableObject
{
	public CollisionSampler m_CollisionSampler;
	public Renderer m_Renderer;

	private Color mInitialColor;
	private Vector3 mInitialScale;
	private Transform mTarget; 

	#region Initialization

	/// <summary>
	/// Colour and scale are cached once and are the values each bounce animation eases back to.
	/// </summary>
	void Start()
	{
		mInitialColor = m_Renderer.material.color;
		mInitialScale = transform.localScale;	
	}

	public void Init(KnightController aTarget)
	{
		mTarget = aTarget.transform;
		transform.position = mTarget.position;
		// A one-time sample on the projectile layer. Anything already inside when the shield
		// appears is killed, not reflected.
		m_CollisionSampler.SampleCollisions(OnInitialSample,LayerMaskConstants.PROJECTILE);
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
	}
	
	/// <summary>
	/// Both power handlers act only for REFLECTIVE_SHIELD and unsubscribe themselves, so the sound
	/// stops once.
	/// </summary>
	private void OnPowerCanceled(EPower aPower){
	  if (aPower == EPower.REFLECTIVE_SHIELD) {
	    MonoSingleton<AudioManager>.Instance.StopSound ("Power_ReflectiveShield", 0.5f);
	    MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
	    MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone; 
	  }
	}
	
	private void OnPowerDurationDone(EPower aPower){
	  if (aPower == EPower.REFLECTIVE_SHIELD) {
	    MonoSingleton<AudioManager>.Instance.StopSound ("Power_ReflectiveShield", 0.5f);
	    MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
	    MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone; 
	  }
	}

	#endregion
	
	#region Projectiles

	void OnInitialSample(List<GameObject> aProjectiles)
	{
		for(int i = 0; i < aProjectiles.Count; ++i)
		{
			Projectile proj = aProjectiles[i].GetComponent<Projectile>();
			
			if(proj != null)
			{
				proj.Kill();
			}
		}
	}
	
	void OnReceiveProjectile(GameObject aProjectile)
	{
		Projectile proj = aProjectile.GetComponent<Projectile>();
		
		if(proj != null) 
		{
			// Pushes the projectile along the line from the shield centre to it, so it leaves in
			// the direction it came from.
			Vector3 dirVec = (proj.transform.position - transform.position).normalized;
			proj.Bounce(dirVec);
			// Stopping first restarts the flash from full strength when hits come close together.
			StopCoroutine("BounceProjectile");
			StartCoroutine("BounceProjectile");
		}
	}
	#endregion
	
	void FixedUpdate()
	{
		transform.position = mTarget.position;
	}

	IEnumerator BounceProjectile()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound ("ReflectiveShield_ReflectMissile_SFX", transform); 
		Color currentColor = Color.white;
		currentColor.a = mInitialColor.a;
		// Each bounce starts white at the original alpha and 1.3 times the size.
		Vector3 currentScale = mInitialScale * 1.3f;
		float progress = 0;
		
		while(progress < 1)
		{
			m_Renderer.material.color = Color.Lerp(currentColor, mInitialColor, progress);
			transform.localScale = Vector3.Lerp(currentScale, mInitialScale, progress);
			
			// Progress rises by 1.75 per second, so the flash fades in about 0.57 s.
			progress += Time.deltaTime * 1.75f;
			yield return null;
		}
	}

	/// <summary>
	/// Removes every subscription that Init and OnExitPool added, so a pooled shield gets no
	/// events.
	/// </summary>
	public void OnEnterPool()
	{
		StopCoroutine("BounceProjectile");
		m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;
		
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
	}
	public void OnExitPool()
	{
		m_CollisionSampler.OnCollisionStart += OnReceiveProjectile;
	}

	void OnDestroy()
	{
		StopCoroutine("BounceProjectile");
		m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;

		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
	}
}
