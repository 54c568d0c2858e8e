/*
 * Plays a chest sequence for one of three chest models on screen, without player proximity or
 * reward spawning. DisplayChest picks the model together with the renderer, animator and rarity
 * that the coroutines and the sound lookup read. It must therefore run before Spawn or Open for
 * any model other than the bronze default. Spawn fades the model in, Open animates it and raises
 * OnChestOpened then OnChestCollected 1.2 s apart, and Close fades it out.
 */
using UnityEngine;
using System.Collections;

using BelmeZa;

public class LootChestInScreen : MonoBehaviour
{
	/// <summary>
	/// Read only in OnEnable, so changing it on an already enabled object has no effect until the
	/// next enable.
	/// </summary>
	public bool m_AutoOpen = false ;
	public ERarity m_AutoOpenRarity = ERarity.SILVER ;

	public GameObject m_GlowIdle ;
	public GameObject m_GlowOpen ;
	public GameObject m_SpawnFX ;

	/// <summary>
	/// DisplayChest leaves exactly one of these roots active for BRONZE, SILVER or GOLD.
	/// </summary>
	public GameObject m_BronzeChest ;
	public GameObject m_SilverChest ;
	public GameObject m_GoldChest ;

	public Renderer m_BronzeChestRenderer ;
	public Renderer m_SilverChestRenderer ;
	public Renderer m_GoldChestRenderer ;

	public Animator m_BronzeChestAnimator ;
	public Animator m_SilverChestAnimator ;
	public Animator m_GoldChestAnimator ;

	[HideInInspector]
	public int mTitleIndex ;

	/// <summary>
	/// Targets of every fade, animation trigger and sound lookup. DisplayChest repoints them at one
	/// chest's members.
	/// </summary>
	private Renderer m_ChestRenderer ;
	private Animator m_Animator ;
	private ERarity m_Rarity = ERarity.NONE ;

	/// <summary>
	/// Bronze applies only when nothing has been chosen yet. If DisplayChest ran before Awake,
	/// these fields are already set and its choice is kept.
	/// </summary>
	void Awake()
	{
		if (m_ChestRenderer == null)
		{
			m_ChestRenderer = m_BronzeChestRenderer ;
		}

		if (m_Animator == null)
		{
			m_Animator = m_BronzeChestAnimator ;
		}

		// All three models start in the state SpawnC begins from and SpawnOut ends in: dissolve 0
		// and a transparent white tint. Switching models later therefore needs no extra reset.
		m_BronzeChestRenderer.materials [0].SetFloat ("_Dissolve", 0) ;
		m_BronzeChestRenderer.materials [1].SetFloat ("_Dissolve", 0) ;

		m_SilverChestRenderer.materials [0].SetFloat ("_Dissolve", 0) ;
		m_SilverChestRenderer.materials [1].SetFloat ("_Dissolve", 0) ;

		m_GoldChestRenderer.materials [0].SetFloat ("_Dissolve", 0) ;
		m_GoldChestRenderer.materials [1].SetFloat ("_Dissolve", 0) ;

		Color color = Color.white;
		color.a = 0 ;

		m_BronzeChestRenderer.materials [0].SetColor ("_TintColor", color) ;
		m_BronzeChestRenderer.materials [1].SetColor ("_TintColor", color) ;

		m_SilverChestRenderer.materials [0].SetColor ("_TintColor", color) ;
		m_SilverChestRenderer.materials [1].SetColor ("_TintColor", color) ;

		m_GoldChestRenderer.materials [0].SetColor ("_TintColor", color) ;
		m_GoldChestRenderer.materials [1].SetColor ("_TintColor", color) ;

		m_SpawnFX.SetActive (false) ;
		m_GlowIdle.SetActive (false) ;
		m_GlowOpen.SetActive (false) ;
	}

	/// <summary>
	/// Auto-open displays the chest of the auto-open rarity, which sets the model, animator and
	/// the rarity used for the sound, before opening it.
	/// </summary>
	void OnEnable()
	{
		if(m_AutoOpen)
		{
			DisplayChest (m_AutoOpenRarity) ;
			Open ();
		}
	}

	public void Spawn()
	{
		StartCoroutine ( SpawnC () ) ;
	}

	public void Open()
	{
		StartCoroutine (OpenC()) ;
	}

	public void Close()
	{
		StartCoroutine ( SpawnOut () ) ;
	}

	/// <summary>
	/// Dissolve and then alpha each ramp by deltaTime, taking about one second apiece. At 30 fps
	/// that is roughly 30 frames of 0.033 each.
	/// </summary>
	IEnumerator SpawnC()
	{
		m_SpawnFX.SetActive (true) ;

		float dissolve = 0 ;

		while (dissolve < 1)
		{
			dissolve += Time.deltaTime ;

			m_ChestRenderer.materials [0].SetFloat ("_Dissolve", dissolve) ;
			m_ChestRenderer.materials [1].SetFloat ("_Dissolve", dissolve) ;

			yield return null ;
		}

		Color color = Color.white ;

		color.a = 0 ;

		while (color.a < 1)
		{
			color.a += Time.deltaTime ;

			m_ChestRenderer.materials [0].SetColor ("_TintColor", color) ;
			m_ChestRenderer.materials [1].SetColor ("_TintColor", color) ;

			yield return null ;
		}

		m_SpawnFX.SetActive (false) ;
		m_GlowIdle.SetActive (true) ;
	}

	public event System.Action<int> OnChestCollected = null ;
	public event System.Action<int> OnChestOpened = null ;

	private IEnumerator OpenC()
	{	
		// Sets dissolve to its final value immediately, so the model is dissolved in even when
		// Spawn was never called.
		m_ChestRenderer.materials [0].SetFloat ("_Dissolve", 1) ;
		m_ChestRenderer.materials [1].SetFloat ("_Dissolve", 1) ;

		m_Animator.SetTrigger("IsOpen");
		// Nothing in this file resets the animator speed afterwards.
		m_Animator.speed = 1.3f ;

		PlayOpenChestSound();

		if (OnChestOpened != null)
			OnChestOpened (mTitleIndex) ;


		// The 1.2 s wait separates OnChestOpened from OnChestCollected. The idle glow goes off
		// just before the open glow comes on.
		yield return new WaitForSeconds(1.2f); 

		m_GlowIdle.SetActive (false) ;

		CollectChest() ;
	}

	/// <summary>
	/// The rarity is stored for any value. NONE and other unmatched values leave the active model,
	/// renderer and animator unchanged, but they silence PlayOpenChestSound.
	/// </summary>
	public void DisplayChest(ERarity aRarity)
	{
		m_Rarity = aRarity ;

		switch (m_Rarity) {
		case ERarity.BRONZE:
			m_BronzeChest.SetActive (true) ;
			m_SilverChest.SetActive (false) ;
			m_GoldChest.SetActive (false) ;
			
			m_ChestRenderer = m_BronzeChestRenderer;
			m_Animator = m_BronzeChestAnimator ;
			break;
		case ERarity.SILVER:
			m_BronzeChest.SetActive (false) ;
			m_SilverChest.SetActive (true) ;
			m_GoldChest.SetActive (false) ;
			
			m_ChestRenderer = m_SilverChestRenderer;
			m_Animator = m_SilverChestAnimator ;
			break;
		case ERarity.GOLD:
			m_BronzeChest.SetActive (false) ;
			m_SilverChest.SetActive (false) ;
			m_GoldChest.SetActive (true) ;
			
			m_ChestRenderer = m_GoldChestRenderer;
			m_Animator = m_GoldChestAnimator ;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Only BRONZE, SILVER and GOLD map to a sound. Any other rarity plays nothing.
	/// </summary>
	private void PlayOpenChestSound()
	{
		switch (m_Rarity) 
		{
		case ERarity.BRONZE:
			AudioManager.Instance.PlaySound ("Bronze_Scroll_SFX", transform) ;
			break ;
		case ERarity.SILVER:
			AudioManager.Instance.PlaySound ("Silver_Scroll_SFX", transform) ;
			break ;
		case ERarity.GOLD:
			AudioManager.Instance.PlaySound ("Gold_Scroll_SFX", transform) ;
			break ;
		}
	}

	/// <summary>
	/// No rewards are spawned here, so raising the event is the only signal to listeners that the
	/// chest has finished.
	/// </summary>
	private void CollectChest()
	{
		m_GlowOpen.SetActive (true) ;

		if (OnChestCollected != null)
			OnChestCollected (mTitleIndex) ;
	}

	private void OnMemoryBitSpawnDone()
	{
		StartCoroutine (SpawnOut ()) ;
	}

	/// <summary>
	/// Reached through Close. It waits one second, then dissolves over about a second while alpha
	/// falls three times faster and reaches zero after about 0.33 s. The object stays active
	/// afterwards.
	/// </summary>
	private IEnumerator SpawnOut()
	{
		yield return new WaitForSeconds(1.0f);

		float dissolve = 1 ;
		Color color = Color.white;
		color.a = 1 ;

		while (dissolve > 0)
		{
			dissolve -= Time.deltaTime ;

			m_ChestRenderer.materials [0].SetFloat ("_Dissolve", dissolve) ;
			m_ChestRenderer.materials [1].SetFloat ("_Dissolve", dissolve) ;

			color.a -= Time.deltaTime * 3 ;

			m_ChestRenderer.materials [0].SetColor ("_TintColor", color) ;
			m_ChestRenderer.materials [1].SetColor ("_TintColor", color) ;

			yield return null ;
		}
	}
}
