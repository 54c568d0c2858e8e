/*
 * A clone body that trails behind the caster knight. SidekickPower plays it as a pooled FX and
 * calls Init, which subscribes to the knight's OnAttack, builds hit data and hides the visuals for
 * one second before showing them. While the power's StickToKnightBack is set, Update keeps the
 * clone behind the knight and copies the knight's running flag. Update also calls the power's
 * UpdateLinks every frame, which is what drives the link lines. Melee collisions and arrow hits
 * share one hit data.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SidekickClone : MonoBehaviour, IPoolableObject, IArcher
{
	private const float WAIT_FOR_SPAWN_FX = 1.0f;
	private const float UNSPAWN_FX_LIFETIME = 4;
	private const float UNSPAWN_FX_KILL_START_TIME = 2;

	public CollisionSampler m_HitCollider = null;
	public GameObject m_GeoRef;

	Animator m_Animator;
	Animator m_ParentAnimator;

	KnightController m_Caster;

	SidekickData m_Data;
	HitData m_HitData;

	bool m_IsRunning;

	SidekickPower m_Power;

	public float m_DistanceToAdd;
	//used by SidekickPower.cs
	bool m_IsVisible = false;
	/// <summary>
	/// SidekickPower reads this; its dissolve-in does not advance until this is true.
	/// </summary>
	public bool IsVisible
	{
		get { return m_IsVisible; }
	}

	/// <summary>
	/// Order matters: CloneSetup shows the visuals and sets m_Caster before CreateHitData reads it,
	/// then SpawnClone hides the visuals again for WAIT_FOR_SPAWN_FX.
	/// </summary>
	public void Init(SidekickData aData, SidekickPower aPower)
	{
		m_Power = aPower;
		CloneSetup(aData);
		CreateHitData();
		StartCoroutine(SpawnClone());
	}

    void Update()
    {
        if (m_Power.StickToKnightBack && m_Caster != null)
        {
            // Places the clone m_DistanceToAdd behind the knight in both cases. With localScale.z
            // >= 0 it faces away from the knight and steps forward; otherwise it faces the
            // knight's way and steps backward. For example, a knight at the origin facing +z with
            // distance 1.5 puts the clone at z = -1.5.
            transform.position = m_Caster.transform.position;

            transform.forward = m_Data.m_Caster.transform.forward * (transform.localScale.z >= 0 ? -1 : 1);

            transform.position += transform.forward * m_DistanceToAdd * (transform.localScale.z >= 0 ? 1 : -1);
            SetRunning();
        }

        if (m_Power != null && m_Caster != null)
        {
            m_Power.UpdateLinks();
        }
    }

    public void OnEnterPool()
    {
        transform.rotation = Quaternion.identity;
        transform.position = Vector3.zero;

        // Undoes the subscription made in CloneSetup so a pooled clone stops reacting to the
        // knight's attacks.
        m_Caster.OnAttack -= OnAttack;
    }

	void SetRunning()
	{
		m_IsRunning = m_ParentAnimator.GetBool("IsRunning");

		m_Animator.SetBool("IsRunning", m_IsRunning);
	}

	void CloneSetup(SidekickData aData)
	{
		ToggleCloneActive(true);

		m_Data = aData;

		m_Caster = m_Data.m_Caster as KnightController;

		m_Animator = GetComponent<Animator>();
		m_ParentAnimator = m_Data.m_Caster.GetComponent<Animator>();
		m_IsRunning = m_ParentAnimator.GetBool("IsRunning");

		m_DistanceToAdd = m_Data.m_DistanceToKnight;

		m_Caster.OnAttack += OnAttack;
	}

	void CreateHitData()
	{
		m_HitData = new HitData(m_Data.m_FlatBAseDamage, m_Caster as CharacterController, m_Data.GenericData.m_PowerElement);
		m_HitData.AttackPowerPercent = m_Data.m_AttackPowerPercent;
		m_HitData.PowerColor = m_Data.GenericData.PowerColor;
	}

	/// <summary>
	/// Damages every enemy-layer object currently overlapping m_HitCollider, using the shared hit
	/// data.
	/// </summary>
	void OnMeleeHit()
	{
		if (m_HitCollider != null)
		{
			List<GameObject> lGameobjectList = m_HitCollider.GetCollisions(LayerMaskConstants.ENEMY);

			for (int lCount = 0; lCount < lGameobjectList.Count; ++lCount)
			{
				HitableObject lMemberHitableObject = lGameobjectList[lCount].GetComponent<HitableObject>();

				lMemberHitableObject.ReceiveHit(m_HitData);
			}
		}
	}

	#region Aaron-like

	private void OnAttack()
	{
		m_Animator.SetTrigger("Attack");
	}

	/// <summary>
	/// Firing stops once SidekickPower reports that the dissolve-out has finished.
	/// </summary>
	public void OnShotMotionComplete()
	{
		if (!m_Power.TrailsUnspawnDone)
		{
			FireArrow();
		}
	}
	private void FireArrow()
	{
		AaronData lCasterData = m_Caster.GetData() as AaronData;
		AaronVisualReference lMemberVisualReference = GetComponent<AaronVisualReference>();

		// Arrow speed comes from the caster's AaronData. The arrow leaves from the clone's spawn
		// reference along the clone's facing, with its visual object turned off.
		AaronArrow lArrow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AaronArrow, 0.0f, "Power", -1).GetComponent<AaronArrow>();
		lArrow.m_ArrowVisual.SetActive(false);
		lArrow.Fire(this, lMemberVisualReference.m_ArrowSpawnReference.position, transform.forward, lCasterData.m_ArrowSpeedInMeterPerSecond);
	}

	#region IArcher interface implementation
	public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
	{
		for (int lCount = 0; lCount < aEnemyList.Count; ++lCount)
		{
			HitableObject lMemberHitableObject = aEnemyList[lCount].GetComponent<HitableObject>();

			lMemberHitableObject.ReceiveHit(m_HitData);
		}

		// A non-piercing arrow is removed after it delivers its first list of hits.
		if (!aArrow.IsPearcingArrow)
		{
			aArrow.Kill();
		}
	}
	#endregion

	#endregion


	#region Spawn / Unspawn

	public void UnspawnClone()
	{
		m_Animator.SetBool("IsRunning", false);

		ToggleCloneActive(false);
	}

	IEnumerator SpawnClone()
	{
		ToggleCloneActive(false);

		yield return new WaitForSeconds(WAIT_FOR_SPAWN_FX);

		ToggleCloneActive(true);
	}

	/// <summary>
	/// Only direct children named VisualParent are toggled. The clone object itself stays active,
	/// so its Update and coroutines keep running.
	/// </summary>
	void ToggleCloneActive(bool aToggle)
	{
        m_IsVisible = aToggle;

        foreach (Transform lChild in this.transform)
        {
            if (lChild.gameObject.name == "VisualParent")
                lChild.gameObject.SetActive(aToggle);
        }
    }

	#endregion



	#region

	public void OnExitPool()
	{
	}

	void PlayFootStep()
	{
	}

	protected virtual void OnAttackDone()
	{
	}

	#endregion
}
