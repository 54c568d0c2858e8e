/*
 * Base for crowd-control states. OnEnter reads optional CrowdControlParams, locks the knight's
 * power buttons and shows a status icon, and subclasses drive movement in OnUpdate.
 * OnBehaviorDone, also reached through OnInterrupted, removes the icon, lifts the button lock and
 * raises BehaviorDone.
 */
using System;
using UnityEngine;
using BelmeZa;

public abstract class CrowdControledBehaviour : MonoBehaviour
{
	protected	string					m_PoolName;

	protected CharacterController	m_Character;
	private void OnDestroy()
	{
		m_Character = null;
	}

	public abstract void
		OnUpdate();

	protected	EFX
					m_DefaultIcon = EFX.NONE;

	public virtual void
		OnEnter(object[] aParams)
	{
		m_PoolName = "CombatGeneric";

		if (aParams != null && aParams.Length > 0)
		{
			if (aParams[0] is CrowdControlParams)
			{
				CrowdControlParams params1 = (aParams[0] as CrowdControlParams);
				// An empty name or a single space keeps the default CombatGeneric pool.
				if (!string.IsNullOrEmpty(params1.m_PoolName) && params1.m_PoolName != " ")
					m_PoolName = params1.m_PoolName;

				m_DefaultIcon = params1.m_Icon;
			}
		}

		m_Character = GetComponent<CharacterController>();

		if (m_Character != null && m_Character.IsKnight() == true)
		{
			System.Collections.ObjectModel.ReadOnlyCollection<EPower> powers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
			// Index i is the power slot. For example, with DARING_DELIVERANCE in slot 1 of three,
			// slots 0 and 2 are locked and slot 1 stays usable.
			for (int i = 0; i < powers.Count; ++i)
			{
				if (powers[i] != EPower.DARING_DELIVERANCE && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
				{
					MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true, i);
				}
			}
		}

		if (m_Character != null && m_DefaultIcon != EFX.NONE)
		{
			m_Character.AddIcon(m_DefaultIcon, m_PoolName);
		}
	}

	public virtual void
		OnInterrupted()
	{
		OnBehaviorDone();
	}

	public event Action BehaviorDone;

	protected virtual void
		OnBehaviorDone()
	{
		if (m_DefaultIcon != EFX.NONE)
		{
			m_Character.RemoveIcon(m_DefaultIcon, m_PoolName);
		}

		if (MonoSingleton<CombatManager>.IsInstantiated
			&& m_Character != null
			&& m_Character.IsKnight() == true
			&& MonoSingleton<CombatManager>.Instance.CombatHUD != null)
		{
			// Called without a slot index, unlike the per-slot locking done on entry.
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(false);
		}

		if (BehaviorDone != null)
		{
			BehaviorDone();
		}
	}
}

public class
	CrowdControlParams
{
	public	string				m_PoolName;
	public	float				m_Duration;
	public	EFX					m_Icon = EFX.NONE;
}
