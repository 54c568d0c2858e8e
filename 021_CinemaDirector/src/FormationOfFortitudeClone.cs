/*
 * A pooled clone that copies its caster. It turns with the caster, mirrors its running flag,
 * attacks when the caster attacks, damages enemies through its hit collider, and fires an arrow on
 * every other shot-motion event. Init must run first: it subscribes to the caster's OnAttack and
 * starts two coroutines side by side. One dissolves the clone in after the glow FX; the other
 * dissolves it out near the end of the duration, then sets the flag that GetFadeDone reports.
 * ManagePowerDone unsubscribes, and on cancel it pools the glow, unspawn and arrow FX at once.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.Extension.Unity;

public class FormationOfFortitudeClone : MonoBehaviour, IPoolableObject, IArcher
{
	/// <summary>
	/// The dissolve runs from -0.5 to 1.5, a span of 2, so each fade takes about one second.
	/// </summary>
	const float DISSOLVE_SPEED = 2;

	const float WAIT_FOR_SPAWN_FX = 0.9f;
	const float UNSPAWN_FX_LIFETIME = 4;
	const float UNSPAWN_FX_KILL_START_TIME = 2;

	public CollisionSampler m_HitCollider;

	private FormationOfFortitudeData m_Data;
	private KnightController m_Caster;

	private Animator m_Animator;
	private Animator m_ParentAnimator;
	private HitData m_HitData;

	private Renderer[] m_Renderers;

	private PlayingFX m_GlowFX;
	private PlayingFX m_UnspawnFX;

	private List<PlayingFX> m_ArrowList;

	private float m_RealDuration;
	private float m_PowerDuration;
	private bool m_IsRunning;

	/// <summary>
	/// Gates Update's following and the firing of arrows; the unspawn coroutine and ManagePowerDone
	/// set it to true.
	/// </summary>
	private bool m_IsDone;
	private bool m_FadeDone;

	/// <summary>
	/// Starts true, so the first OnShotMotionComplete flips it to false and fires; only the 1st,
	/// 3rd, 5th and later odd calls shoot.
	/// </summary>
	private bool m_HasAlreadyShot;

	public void Init(FormationOfFortitudeData aData)
	{
		ToggleCloneActive (true);

		m_ArrowList = new List<PlayingFX> ();

		m_Data = aData;
		m_Caster = m_Data.m_Caster as KnightController;
		m_Animator = GetComponent<Animator>();
		m_ParentAnimator = m_Caster.GetComponent<Animator>();

		m_IsRunning = m_ParentAnimator.GetBool("IsRunning");

		// Looked up with the blue colour whatever the power's own colour; the glow FX below uses
		// the same lookup.
		m_PowerDuration = PowerUtil.GetDuration (m_Data.Duration, EPowerColor.BLUE);

		m_IsDone = false;
		m_FadeDone = false;

		m_HasAlreadyShot = true;

		// Lifetime of the glow FX: the power duration plus the particle fade wait.
		m_RealDuration = m_PowerDuration + m_Data.m_WaitingTimeFadeParticules;
		m_Renderers = GetComponentsInChildren<Renderer> ();

		m_HitData = new HitData (m_Data.m_FlatBAseDamage, m_Caster, m_Data.GenericData.m_PowerElement) {AttackPowerPercent = m_Data.m_AttackPowerPercent, PowerColor = m_Data.GenericData.PowerColor};
		m_Caster.OnAttack += OnAttack;

		StartCoroutine (SpawnClone ());
		StartCoroutine (UnspawnClone ());
	}

	public void ManagePowerDone(bool aIsPowerCanceled)
	{	
		m_IsDone = true;

		if(m_Caster) {
			m_Caster.OnAttack -= OnAttack;
		}
		m_Caster = null;

		if (aIsPowerCanceled) 
		{
			StopAllCoroutines ();
			if (m_GlowFX != null) {
				m_GlowFX.AddToPool ();
			}
			if (m_UnspawnFX != null) {
				m_UnspawnFX.AddToPool ();
			}
			// Each arrow is unsubscribed before pooling, so OnArrowAddedToPool does not remove
			// items from the list this loop walks.
			if (m_ArrowList != null) 
			{
				for (int i = 0; i < m_ArrowList.Count; i++) 
				{
					if (m_ArrowList[i]) 
					{
						m_ArrowList [i].OnAddedToPool -= OnArrowAddedToPool;
						m_ArrowList [i].AddToPool ();
					}
				}
			}
		}
		// On a normal end the FX keep running and only the references are dropped.
		m_GlowFX = null;
		m_UnspawnFX = null;
		m_ArrowList = null;
	}

	public bool GetFadeDone()
	{
		return m_FadeDone;
	}

	private void Update()
	{
		if (!m_IsDone && m_Caster != null) 
		{
			transform.forward = m_Caster.transform.forward;
			m_IsRunning = m_ParentAnimator.GetBool("IsRunning");
			m_Animator.SetBool("IsRunning", m_IsRunning);
		}
	}

	private void OnMeleeHit()
	{
		if (m_HitCollider != null) 
		{
			List<GameObject> lTargetList = m_HitCollider.GetCollisions (LayerMaskConstants.ENEMY);
			// Hits are dealt from an array copy of the collider's enemy-layer results.
			GameObject[] lTargetArray = lTargetList.ToArray ();
			HitableObject lHitableObject;
			for (int j = 0; j < lTargetArray.Length; j++) 
			{
				lHitableObject = lTargetArray [j].GetComponent<HitableObject> ();
				lHitableObject.ReceiveHit(m_HitData);
			}
		}
	}

	private void OnAttack()
	{
		m_Animator.SetTrigger("Attack");
	}

	private IEnumerator SpawnClone()
	{
		m_GlowFX = MonoSingleton<FXManager>.Instance.PlayFX (m_Data.m_CloneGlowFX, transform.position, Vector3.zero, m_RealDuration, "Power", PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE));	
		m_GlowFX.transform.parent = transform;
		ToggleCloneActive (false);

		yield return new WaitForSeconds (WAIT_FOR_SPAWN_FX);
		ToggleCloneActive (true);
		float lValue = -0.5f;
		while (lValue < 1.5f) 
		{
			lValue += Time.deltaTime * DISSOLVE_SPEED;
			for (int i = 0; i < m_Renderers.Length; i++)
			{
				m_Renderers [i].material.SetFloat ("_Dissolve", lValue);
			}			
			yield return null;
		}
		m_IsDone = false;
	}

	private IEnumerator UnspawnClone()
	{
		// Unspawning starts one fade wait before the resolved duration ends. With a duration of 10
		// and a wait of 2, it starts 8 s after Init and the dissolve ends about 9 s in.
		yield return new WaitForSeconds (PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor) - m_Data.m_WaitingTimeFadeParticules);
		m_UnspawnFX = MonoSingleton<FXManager>.Instance.PlayFX (m_Data.m_UnspawnCloneFX, transform.position, Vector3.zero, UNSPAWN_FX_LIFETIME, "Power", UNSPAWN_FX_KILL_START_TIME);	
		m_UnspawnFX.transform.parent = transform;
		// From here on, Update stops following the caster and no more arrows fire.
		m_IsDone = true;

		m_Animator.SetBool("IsRunning", false);

		float lValue = 1.5f;
		while (lValue > -0.5f) 
		{
			lValue -= Time.deltaTime * DISSOLVE_SPEED;
			for (int i = 0; i < m_Renderers.Length; i++)
			{
				m_Renderers [i].material.SetFloat ("_Dissolve", lValue);
			}			
			yield return null;
		}
		ToggleCloneActive (false);

		m_FadeDone = true;
	}

	public void OnShotMotionComplete()
	{
		m_HasAlreadyShot = !m_HasAlreadyShot;

		if (!m_IsDone && !m_HasAlreadyShot) 
		{
			AaronData lAaronData = m_Caster.GetData () as AaronData;
			AaronVisualReference lVisualRef = GetComponent<AaronVisualReference> ();
			PlayingFX lArrow = MonoSingleton<FXManager>.Instance.PlayFX (m_Data.m_AaronArrow, 0, "Power");
			lArrow.OnAddedToPool += OnArrowAddedToPool;
			m_ArrowList.Add (lArrow);
			AaronArrow lArrowInstance = lArrow.GetComponent<AaronArrow>();
			// The arrow flies with its visual hidden, from the clone's spawn point along the
			// clone's facing, at the caster's arrow speed.
			lArrowInstance.m_ArrowVisual.SetActive (false);
			lArrowInstance.Fire (this, lVisualRef.m_ArrowSpawnReference.position, transform.forward, lAaronData.m_ArrowSpeedInMeterPerSecond, false);
		}
	}

	public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
	{
		for (int i = 0; i < aEnemyList.Count; i++) 
		{
			aEnemyList [i].GetComponent<HitableObject> ().ReceiveHit (m_HitData);
		}
		// Piercing arrows keep flying after dealing damage; other arrows are killed on the first
		// hit.
		if (!aArrow.IsPearcingArrow) 
		{
			aArrow.Kill ();
		}
	}

	private void OnArrowAddedToPool(PlayingFX aArrowFX)
	{
		aArrowFX.OnAddedToPool -= OnArrowAddedToPool;
		// The list is null once ManagePowerDone has run.
		if (m_ArrowList != null && m_ArrowList.Contains(aArrowFX))
		{
			m_ArrowList.Remove (aArrowFX);
		}
	}

	private void ToggleCloneActive(bool aToggle)
	{
		// Does nothing when there is no VisualParent child.
		Transform lVisualParent = this.transform.FindChildByName ("VisualParent");
		if (lVisualParent != null) 
		{
			lVisualParent.gameObject.SetActive (aToggle);
		}
	}

	public void OnEnterPool()
	{
		this.transform.rotation = Quaternion.identity;
		this.transform.position = Vector3.zero;
	}
	public void OnExitPool()
	{

	}

	private void PlayFootStep()
	{
	}

	protected virtual void OnAttackDone()
	{
	}
}
