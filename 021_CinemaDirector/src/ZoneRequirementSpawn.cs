/*
 * Ties a zone requirement asset to a GateZone. InitRequirement opens the gate for a zone that is
 * already unlocked, or whose requirements are fulfilled while AutoActivate is set. A zone whose
 * requirements were just met is unlocked and saved, then its gate opens after a delay and a toast
 * is shown; otherwise the gate opens at once. Once unlocked, a trigger entry plays an energy wave
 * effect, and ShowScreen opens the vehicle requirement screen for a locked zone that needs
 * vehicles.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class ZoneRequirementSpawn : MonoBehaviour
{
	public RData					m_Requirement;
	public GateZone					m_GateZone;
	public bool						AutoActivate;
	public bool						m_IsUnlocked;
	public bool						m_IsGauntletGate;

	ZoneRequirementData				m_ZoneRequirementData;
	public ZoneRequirementData		ZoneData{get{return m_ZoneRequirementData;}}


	public void InitRequirement()
	{
		// m_Requirement's target must be a ZoneRequirementData; any other type leaves this null,
		// and the next line then throws.
		m_ZoneRequirementData = m_Requirement.target as ZoneRequirementData;


		if (MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(m_ZoneRequirementData.m_Zone) || (ZoneRequirementData.AreRequirementsFulfilled(m_ZoneRequirementData) && AutoActivate))
		{
			Activate();

			if (ZoneRequirementData.AreRequirementsJustMet(m_ZoneRequirementData))
			{
				if (MonoSingleton<ProgressionManager>.Instance.ZoneProgression.UnlockZone(m_ZoneRequirementData.m_Zone, true))
				{
					StartCoroutine(DelaySlowOpening(m_ZoneRequirementData.m_Zone));
					
					MonoSingleton<ToastManager>.Instance.AddUnlockZoneToast(m_ZoneRequirementData.m_Zone);
				}
				else
				{
					m_GateZone.OnGateUnlocked(true);
				}
			}
			else if(m_GateZone != null)
			{
				m_GateZone.OnGateUnlocked(true);
			}
		}
	}

	public IEnumerator DelaySlowOpening(EZone aZone)
	{
		// Lavaland waits 4.5 seconds in total before its gate opens; every other zone waits 2
		// seconds.
		if(aZone == EZone.Lavaland)
			yield return new WaitForSeconds(2.5f);
		
		yield return new WaitForSeconds(2f);

		m_GateZone.OnGateUnlocked(false);
	}

	public void Activate()
	{
		// Unity still sends trigger messages to a disabled component, so OnTriggerEnter keeps
		// working, gated by m_IsUnlocked.
		enabled = false;
		m_IsUnlocked = true;
	}
	public void UnlockZone()
	{
		if (m_GateZone != null)
		{
			m_GateZone.OnGateUnlocked(false);
		}
	}

	void OnTriggerEnter(Collider aCollider)
	{
		if (this.m_GateZone != null && 
			this.m_IsUnlocked && 
			this.m_GateZone.m_KnightZone != EKnightType.None)
		{
			if (MonoSingleton<FXManager>.IsInstantiated)
			{
				PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ZONE_GATE_ENERGYWAVE, base.gameObject.transform.position, Vector3.up,5f, FXManager.MAP_POOL_GROUP_NAME);
				fx.gameObject.transform.SetParent(base.gameObject.transform);
				fx.gameObject.transform.rotation = Quaternion.identity;
				fx.gameObject.transform.localRotation = Quaternion.identity;
			}
		}


	}

	public bool ShowScreen()
	{
		if (!m_IsUnlocked && m_ZoneRequirementData.VehicleRequired.Count > 0)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ZoneRequirementVehicle, new object[] { m_ZoneRequirementData, this });
			return true;
		}
		return false;
	}

}
