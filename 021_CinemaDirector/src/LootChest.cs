/*
 * Drives one pooled world chest from appearance to removal as a chain of coroutines. Enabling
 * fades the lid materials in and, while the tint fades up, polls each frame for the controlled
 * knight to come within m_OpenDistance. Opening plays a rarity sound and raises OnChestOpened.
 * After 0.8 s it asks LootManager for rewards and raises OnChestCollected. LootManager's callback
 * starts the fade-out, after which the chest returns itself to the pool, and OnExitPool resets
 * materials and effects for reuse.
 */
using UnityEngine;
using System.Collections;

using BelmeZa;

public class LootChest : MonoBehaviour, IPoolableObject
{
	public Transform m_Top ;
	public GameObject m_GlowIdle ;
	public GameObject m_GlowOpen ;
	public GameObject m_SpawnFX ;
	public Animator m_Animator ;

	public float m_OpenDistance = 5.0f ;
	public bool m_CanSpawnIce = true ;

	/// <summary>
	/// Hidden from the Inspector. Listeners of both events receive this value.
	/// </summary>
	[HideInInspector]
	public int mTitleIndex ;
	/// <summary>
	/// Picks the opening sound and is forwarded to LootManager. NONE plays no sound because the
	/// switch has no default case.
	/// </summary>
	public ERarity m_Rarity = ERarity.NONE ;

	/// <summary>
	/// Every enable, including each reuse from the pool, replays the whole spawn sequence.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine ( Spawn () ) ;
	}

	/// <summary>
	/// At 60 fps deltaTime is about 0.0167, so each ramp takes roughly 60 frames, about one second.
	/// The final value can overshoot 1 slightly.
	/// </summary>
	IEnumerator Spawn()
	{
		GetComponent<BoxCollider>().enabled = true;
		GetComponent<Collider>().isTrigger = false ;

		m_SpawnFX.SetActive (true) ;

		float dissolve = 0 ;

		while (dissolve < 1)
		{
			dissolve += Time.deltaTime ;

			// Both material slots get the same value, so the renderer must have at least two
			// materials or the indexing throws.
			m_Top.GetComponent<Renderer> ().materials [0].SetFloat ("_Dissolve", dissolve) ;
			m_Top.GetComponent<Renderer> ().materials [1].SetFloat ("_Dissolve", dissolve) ;

			yield return null ;
		}

		// Started before the alpha fade, so the chest can be opened while its tint is still fading
		// in.
		StartCoroutine (WaitForPickup ()) ;

		Color color = Color.white ;

		color.a = 0 ;

		while (color.a < 1)
		{
			color.a += Time.deltaTime ;

			m_Top.GetComponent<Renderer> ().materials [0].SetColor ("_TintColor", color) ;
			m_Top.GetComponent<Renderer> ().materials [1].SetColor ("_TintColor", color) ;

			yield return null ;
		}

		m_SpawnFX.SetActive (false) ;
		m_GlowIdle.SetActive (true) ;
	}

	IEnumerator WaitForPickup()
	{
		bool opened = false ;

		// Once the knight is in range the loop exits without yielding. Otherwise it waits one
		// frame and checks again.
		while (!opened)
		{
			// The knight is read without a null check, so a controlled knight must exist on every
			// frame of the wait.
			Vector3 playerPos = CombatManager.Instance.GetControlledKnight ().transform.position ;

			if (Vector3.Distance (transform.position, playerPos) < m_OpenDistance)
			{
				opened = true ;

				m_Animator.SetTrigger("IsOpen");

				// Nothing in this file resets the animator speed afterwards.
				m_Animator.speed = 1.7f ;

				StartCoroutine (OpenChestAnim()) ;
			}
			else
				yield return null ;

		}

	}
		
	public event System.Action<int> OnChestCollected = null ;
	public event System.Action<int> OnChestOpened = null ;

	IEnumerator OpenChestAnim()
	{	
		PlayOpenChestSound();
	
		if (OnChestOpened != null)
			OnChestOpened (mTitleIndex) ;


		yield return new WaitForSeconds(0.8f); 
		CollectChest() ;
	
	}

	private void PlayOpenChestSound()
	{
		switch (m_Rarity) 
		{
		case ERarity.BRONZE:
			AudioManager.Instance.PlaySound ("Chest_Bronze_Pickup_SFX", transform) ;
			break ;
		case ERarity.SILVER:
			AudioManager.Instance.PlaySound ("Chest_Silver_Pickup_SFX", transform) ;
			break ;
		case ERarity.GOLD:
			AudioManager.Instance.PlaySound ("Chest_Gold_Pickup_SFX", transform) ;
			break ;
		}
	}

	void CollectChest()
	{
		m_GlowOpen.SetActive (true) ;
		Vector3 pos = transform.position + new Vector3 (0, 0.5f, 0) ;

		// Rewards appear half a unit above the chest. The chest stays until LootManager invokes
		// the callback, because that callback is what starts the fade-out.
		MonoSingleton<LootManager>.Instance.SpawnBattleZoneChestRewards (pos, m_CanSpawnIce, OnMemoryBitSpawnDone, m_Rarity) ;

		if (OnChestCollected != null)
			OnChestCollected (mTitleIndex) ;
		
	}

	void OnMemoryBitSpawnDone()
	{
		StartCoroutine (SpawnOut ()) ;
	}

	IEnumerator SpawnOut()
	{
		yield return new WaitForSeconds(1.0f);

		// The collider is disabled before the fade starts, so the dissolving chest no longer
		// collides.
		GetComponent<BoxCollider>().enabled = false;
		GetComponent<Collider> ().isTrigger = false ;

		float dissolve = 1 ;
		Color color = Color.white;
		color.a = 1 ;

		while (dissolve > 0)
		{
			dissolve -= Time.deltaTime ;

			m_Top.GetComponent<Renderer> ().materials [0].SetFloat ("_Dissolve", dissolve) ;
			m_Top.GetComponent<Renderer> ().materials [1].SetFloat ("_Dissolve", dissolve) ;

			// Alpha falls three times as fast as dissolve, reaching zero after about a third of
			// the one-second dissolve.
			color.a -= Time.deltaTime * 3 ;

			m_Top.GetComponent<Renderer> ().materials [0].SetColor ("_TintColor", color) ;
			m_Top.GetComponent<Renderer> ().materials [1].SetColor ("_TintColor", color) ;

			yield return null ;
		}
		// The chest returns to the pool only if a PlayingFX component sits on the same object.
		// Without one, the dissolved chest stays where it is.
		PlayingFX fx = GetComponent<PlayingFX>();
		if (fx != null)
		{
			fx.AddToPool () ;
			fx = null ;
		}
	}

	#region IPoolableObject implementation

	public void OnEnterPool ()
	{
	}

	public void OnExitPool ()
	{
		m_Top.GetComponent<Renderer> ().materials [0].SetFloat ("_Dissolve", 0) ;
		m_Top.GetComponent<Renderer> ().materials [1].SetFloat ("_Dissolve", 0) ;

		Color color = Color.white;
		color.a = 0 ;

		m_Top.GetComponent<Renderer> ().materials [0].SetColor ("_TintColor", color) ;
		m_Top.GetComponent<Renderer> ().materials [1].SetColor ("_TintColor", color) ;

		m_SpawnFX.SetActive (false) ;
		m_GlowIdle.SetActive (false) ;
		m_GlowOpen.SetActive (false) ;
		// Spawn sets this back to false when the chest is next enabled.
		GetComponent<Collider> ().isTrigger = true ;
	}

	#endregion
}
