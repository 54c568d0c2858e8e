/*
 * A pooled clone of the casting knight, driven by MirrorMePower. Init wires the clone to its power
 * and caster data, builds one shared HitData, plays an aura and a spawn FX, then hides the visuals
 * for a second before enabling attacks. While the power's StickToKnight is true, Update keeps the
 * clone facing the knight at a fixed distance and mirrors the knight's running state. The caster's
 * OnAttack event triggers the clone's attack animation. Melee collisions and arrow hits apply the
 * shared HitData. UnspawnClone fades it out, and OnEnterPool releases its FX and unsubscribes from
 * the caster.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class MirrorMeClone : MonoBehaviour, IPoolableObject, IArcher
{
	private const string RUNNING_TRIGGER = "IsRunning";
	private const float WAIT_FOR_SPAWN_FX = 1f;
	private const float UNSPAWN_FX_LIFETIME = 4f;
	private const float UNSPAWN_FX_KILL_START_TIME = 2f;
	private const float FX_LIFETIME = 2f;

	public CollisionSampler m_HitCollider;
	public GameObject m_GeoRef;
	private Animator m_Animator;
	private Animator m_ParentAnimator;
	private KnightController m_Caster;
	private MirrorMeData m_Data;
	private HitData m_HitData;
	private MeleeWeaponTrail m_TrailScript;
	private PlayingFX m_AuraFX;
	private PlayingFX m_SpawnFX;
	/// <summary>
	/// False during the 1-second spawn delay and after UnspawnClone. It gates attack animations and
	/// melee hits.
	/// </summary>
	private bool m_CanAttack;
	private bool m_IsRunning;
	private MirrorMePower m_Power;
	/// <summary>
	/// Public and copied from m_DistanceToKnight in CloneSetup, so it can be changed per clone at
	/// runtime.
	/// </summary>
	public float m_DistanceToAdd;
	private bool m_IsVisible;

	public bool IsVisible
	{
		get
		{
			return m_IsVisible;
		}
	}

	/// <summary>
	/// CloneSetup must run before CreateHitData, because the hit data reads m_Data and m_Caster,
	/// which CloneSetup assigns.
	/// </summary>
	public void Init(MirrorMeData aData, MirrorMePower aPower)
	{
		m_Power = aPower;
		CloneSetup(aData);
		CreateHitData();
		Vector3 position = base.transform.position;
		// Lifts the aura 0.1 units above the clone's origin.
		position.y += 0.1f;
		m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CastingFX, position, Vector3.zero, -1f, "Power", -1f, false, false);
		m_AuraFX.SetFxColor(m_Data.m_CastColors);
		m_AuraFX.transform.SetParent(base.transform);
		// The spawn FX lives for 2 seconds and is parented so it moves with the clone.
		m_SpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SpawnFX, base.transform.position, Vector3.zero, 2f, "Power", -1f, false, false);
		m_SpawnFX.transform.SetParent(base.transform);
		StartCoroutine(SpawnClone());
	}

	private void Update()
	{
		if (m_Power.StickToKnight && m_Caster != null)
		{
			// Worked example: the knight is at the origin facing +z and the distance is 3. The
			// clone's forward becomes −z, and subtracting forward × 3 places it at (0, 0, 3). The
			// clone stands in front of the knight and faces it.
			base.transform.position = m_Caster.transform.position;
			base.transform.forward = -m_Data.m_Caster.transform.forward;
			base.transform.position -= base.transform.forward * m_DistanceToAdd;
			SetRunning();
		}
	}

	/// <summary>
	/// Returns both FX to their pools and resets the transform for reuse. The unsubscribe needs
	/// m_Caster, so Init must have run on this clone before it is pooled.
	/// </summary>
	public void OnEnterPool()
	{
		StopAllCoroutines();
		if (m_AuraFX != null)
		{
			m_AuraFX.AddToPool();
			m_AuraFX = null;
		}
		if (m_SpawnFX != null)
		{
			m_SpawnFX.AddToPool();
			m_SpawnFX = null;
		}
		base.transform.rotation = Quaternion.identity;
		base.transform.position = Vector3.zero;
		m_Caster.OnAttack -= OnAttack;
	}

	private void SetRunning()
	{
		// Copies the knight's running flag onto the clone's animator each frame, while the clone
		// is stuck to the knight.
		m_IsRunning = m_ParentAnimator.GetBool(RUNNING_TRIGGER);
		m_Animator.SetBool(RUNNING_TRIGGER, m_IsRunning);
	}

	private void CloneSetup(MirrorMeData aData)
	{
		ToggleCloneActive(true);
		m_CanAttack = false;
		m_Data = aData;
		// A caster that is not a KnightController leaves m_Caster null, and the OnAttack
		// subscription below then fails.
		m_Caster = m_Data.m_Caster as KnightController;
		m_TrailScript = GetComponentInChildren<MeleeWeaponTrail>();
		ColorTrail();
		m_DistanceToAdd = m_Data.m_DistanceToKnight;
		m_Animator = GetComponent<Animator>();
		m_ParentAnimator = m_Data.m_Caster.GetComponent<Animator>();
		m_IsRunning = m_ParentAnimator.GetBool(RUNNING_TRIGGER);
		// Pairs with the unsubscribe in OnEnterPool.
		m_Caster.OnAttack += OnAttack;
	}

	private void CreateHitData()
	{
		// One HitData instance is built per Init and reused for every melee and arrow hit this
		// clone lands.
		HitData hitData = new HitData(m_Data.m_FlatBaseDamage, m_Caster, m_Data.GenericData.m_PowerElement);
		hitData.AttackPowerPercent = m_Data.m_AttackPower;
		hitData.PowerColor = m_Data.GenericData.PowerColor;
		m_HitData = hitData;
	}

	private void ColorTrail()
	{
		if (m_TrailScript != null)
		{
			Color[] colors = m_TrailScript._colors;
			for (int i = 0; i < colors.Length; i++)
			{
				// Every colour in the trail gradient is replaced with red, whatever its length.
				colors[i] = Color.red;
			}
			m_TrailScript._colors = colors;
		}
	}

	private void OnMeleeHit()
	{
		if (m_CanAttack && m_HitCollider != null)
		{
			// Every collider on the enemy layer gets the shared hit. Each one is expected to carry
			// a HitableObject.
			List<GameObject> collisions = m_HitCollider.GetCollisions(LayerMaskConstants.ENEMY);
			for (int i = 0; i < collisions.Count; i++)
			{
				collisions[i].GetComponent<HitableObject>().ReceiveHit(m_HitData);
			}
		}
	}

	private void OnAttack()
	{
		if (m_CanAttack)
		{
			// Runs when the knight attacks, so the clone swings in step with it once spawned.
			m_Animator.SetTrigger("Attack");
		}
	}

	public void OnShotMotionComplete()
	{
		// An arrow is fired only while the power reports TrailsUnspawnDone as false.
		if (!m_Power.TrailsUnspawnDone)
		{
			FireArrow();
		}
	}

	private void FireArrow()
	{
		// Requires the caster's data to be AaronData, since the arrow speed comes from it.
		AaronData aaronData = m_Caster.GetData() as AaronData;
		AaronVisualReference visualReference = GetComponent<AaronVisualReference>();
		AaronArrow arrow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AaronArrow, 0f, "Power", -1f, false, false).GetComponent<AaronArrow>();
		arrow.m_ArrowVisual.SetActive(false);
		// Passing this as the IArcher routes hits back to OnArrowHit. The arrow flies along the
		// clone's forward, from the Aaron spawn reference.
		arrow.Fire(this, visualReference.m_ArrowSpawnReference.position, base.transform.forward, aaronData.m_ArrowSpeedInMeterPerSecond, false);
	}

	public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
	{
		for (int i = 0; i < aEnemyList.Count; i++)
		{
			aEnemyList[i].GetComponent<HitableObject>().ReceiveHit(m_HitData);
		}
		if (!aArrow.IsPearcingArrow)
		{
			// Non-piercing arrows are killed after their first hit list. Piercing arrows keep
			// flying.
			aArrow.Kill();
		}
	}

	public void UnspawnClone()
	{
		m_Animator.SetBool(RUNNING_TRIGGER, false);
		m_CanAttack = false;
		// Replays the spawn FX as a vanish effect, and fades the aura over 1 second to match the
		// hide delay below.
		m_SpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SpawnFX, base.transform.position, Vector3.zero, 2f, "Power", -1f, false, false);
		m_SpawnFX.transform.SetParent(base.transform);
		if (m_AuraFX != null)
		{
			m_AuraFX.FadeAndAddToPool(1f);
		}
		// Started by name, so it can also be stopped by name.
		StartCoroutine("WaitAndDesactivate");
	}

	private IEnumerator WaitAndDesactivate()
	{
		yield return new WaitForSeconds(1f);
		ToggleCloneActive(false);
	}

	/// <summary>
	/// Visuals stay hidden for the first second while the spawn FX plays. Attacks are enabled
	/// together with the visuals.
	/// </summary>
	private IEnumerator SpawnClone()
	{
		ToggleCloneActive(false);
		yield return new WaitForSeconds(1f);
		m_CanAttack = true;
		ToggleCloneActive(true);
	}

	private void ToggleCloneActive(bool aToggle)
	{
		m_IsVisible = aToggle;
		// Only direct children named "VisualParent" are toggled. m_IsVisible changes even when no
		// such child exists.
		foreach (Transform item in base.transform)
		{
			if (item.gameObject.name == "VisualParent")
			{
				item.gameObject.SetActive(aToggle);
			}
		}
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
