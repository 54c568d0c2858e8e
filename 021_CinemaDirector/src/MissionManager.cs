/*
 * Singleton that instantiates one zone's ZoneElements prefab plus a fresh shop loader, then
 * forwards mission, arrow, gate and vehicle requests to that zone. Most forwarding methods return
 * null or do nothing when no zone is loaded. InitMissionManager subscribes to screen load and
 * unload events and to the weekly boss delegate, and OnDestroy removes those subscriptions. A
 * remembered mission index lets the tutorial arrow be hidden while a screen opens and shown again
 * when a screen closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

public class MissionManager : MonoSingleton<MissionManager>
{
	public const int NB_GAUTLET_BOSSES = 8;

	public const int LAST_MISSION_IN_2017_ID = 65;

	public BelmeZa.RData m_KnightoniaRData;

	public BelmeZa.RData m_AurumvilleRData;

	public BelmeZa.RData m_WastelandRData;

	public BelmeZa.RData m_RocklandRData;

	public BelmeZa.RData m_LavalandRData;

	public BelmeZa.RData m_ShopLoader;

	public Transform m_GauntletGateTransform;

	public GameObject m_LastMissionGlowFX;

	/// <summary>
	/// -1 means no arrow is pending. Any other value is the mission order that OnUIUnloaded
	/// re-shows the arrow on.
	/// </summary>
	[HideInInspector]
	public int m_IndexForArrowOnNode = -1;

	/// <summary>
	/// While true, only closing the GauntletPopup screen clears it and restores the arrow. Other
	/// closings are ignored.
	/// </summary>
	private bool m_IntroGauntletPopupShown;

	private ZoneElements m_CurrentZoneElements;

	private ShopLoader m_ShopLoaderScript;

	/// <summary>
	/// Needs a zone loaded by InitZoneElements. m_CurrentZoneElements is null before that and after
	/// DeleteZoneElements.
	/// </summary>
	public WorldZone CurrentWorldZone
	{
		get
		{
			return m_CurrentZoneElements.m_WorldZone;
		}
	}

	protected override void Init()
	{
	}

	/// <summary>
	/// The same handlers are removed in OnDestroy.
	/// </summary>
	public void InitMissionManager()
	{
		ScreenManager.OnScreenLoaded += OnNewUILoaded;
		ScreenManager.OnScreenDestroyed += OnUIUnloaded;
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnNewWeeklyBossGeneratedDelegate += RefreshBossGauntlet;
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.UpdateNextGauntletTime(false);
	}

	public void InitZoneElements(EZone aZone)
	{
		switch (aZone)
		{
		case EZone.Knightonia:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_KnightoniaRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		case EZone.Aurumville:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_AurumvilleRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		case EZone.Wasteland:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_WastelandRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		case EZone.Rockland:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_RocklandRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		case EZone.Lavaland:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_LavalandRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		// Unlisted zones load the Knightonia prefab.
		default:
		{
			m_CurrentZoneElements = UnityEngine.Object.Instantiate(m_KnightoniaRData.target as GameObject).GetComponent<ZoneElements>();
			break;
		}
		}
		// The zone is initialised before its shops are loaded.
		m_CurrentZoneElements.Init();
		InitZoneShops();
	}

	private void InitZoneShops()
	{
		// Destroys the previous loader, so repeated zone loads keep one shop loader.
		if (m_ShopLoaderScript != null)
		{
			UnityEngine.Object.Destroy(m_ShopLoaderScript.gameObject);
		}
		m_ShopLoaderScript = (UnityEngine.Object.Instantiate(m_ShopLoader.target) as GameObject).GetComponent<ShopLoader>();
		m_ShopLoaderScript.InitShopLoader();
	}

	public void UnlockVehicleZone()
	{
		if (m_CurrentZoneElements != null)
		{
			m_CurrentZoneElements.UnlockVehicleZone();
		}
	}

	/// <summary>
	/// Needs a loaded zone. Setting the field to null afterwards makes the null-checked methods
	/// skip their work.
	/// </summary>
	public void DeleteZoneElements()
	{
		m_CurrentZoneElements.UnloadZone();
		UnityEngine.Object.Destroy(m_CurrentZoneElements.gameObject);
		m_CurrentZoneElements = null;
	}

	private void RefreshBossGauntlet()
	{
		if (m_CurrentZoneElements != null)
		{
			m_CurrentZoneElements.RefreshBossGauntlet();
		}
	}

	public GameObject ShowArrowOnMission(int aMissionOrder)
	{
		// Stored even when no zone is loaded, so the arrow can still be restored on a later screen
		// close.
		m_IndexForArrowOnNode = aMissionOrder;
		// The Unity bool conversion is false for null and for destroyed objects.
		if ((bool)m_CurrentZoneElements)
		{
			return m_CurrentZoneElements.ShowArrowOnMission(aMissionOrder);
		}
		return null;
	}

	public void HideArrowOnMission()
	{
		m_IndexForArrowOnNode = -1;
		MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
	}

	private void OnNewUILoaded(BelmeZa.RData aScreenData, UIScreen aScreen)
	{
		// A null screen and these three overlay screens leave the arrow as it is.
		if (aScreen == null || aScreenData == EScreenMap.Value[EScreen.MissionConfirm].m_Screen || aScreenData == EScreenMap.Value[EScreen.TouchpointConfirm].m_Screen || aScreenData == EScreenMap.Value[EScreen.BackForbidden].m_Screen)
		{
			return;
		}
		// Hides the arrow but keeps the index for OnUIUnloaded.
		if (m_IndexForArrowOnNode != -1)
		{
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
		}
		if (aScreenData == EScreenMap.Value[EScreen.GauntletIntroPopup].m_Screen)
		{
			m_IntroGauntletPopupShown = true;
		}
	}

	private void OnUIUnloaded(BelmeZa.RData aScreenData, UIScreen aScreen)
	{
		// Example: the intro popup opens and sets the flag. Its own closing returns here. When
		// GauntletPopup later closes, the flag clears and the arrow comes back.
		if (m_IntroGauntletPopupShown)
		{
			if (aScreenData != EScreenMap.Value[EScreen.GauntletPopup].m_Screen)
			{
				return;
			}
			m_IntroGauntletPopupShown = false;
		}
		if (m_IndexForArrowOnNode != -1 && m_CurrentZoneElements != null)
		{
			m_CurrentZoneElements.ShowArrowOnMission(m_IndexForArrowOnNode);
		}
	}

	public void UnlockAllMission()
	{
		if (m_CurrentZoneElements != null)
		{
			m_CurrentZoneElements.UnlockAllMission();
		}
	}

	public CombatCube GetMission(int aMissionId)
	{
		if (m_CurrentZoneElements == null)
		{
			return null;
		}
		return m_CurrentZoneElements.GetMission(aMissionId);
	}

	public List<CombatCube> GetMissionsByZone(EZoneIndex aZone)
	{
		if ((bool)m_CurrentZoneElements)
		{
			return m_CurrentZoneElements.GetMissionsByZone(aZone);
		}
		return null;
	}

	public void RefreshVehicleNodes()
	{
		if ((bool)m_CurrentZoneElements)
		{
			m_CurrentZoneElements.RefreshVehicleNodes();
		}
	}

	public CombatCube GetGauntletMissionCube(int aGauntletState)
	{
		List<CombatCube> missionsByZone = MonoSingleton<MissionManager>.Instance.GetMissionsByZone(EZoneIndex.LAVALAND);
		// Keeps only the Lavaland missions whose object name contains "Gauntlet", in list order.
		// State 0 picks the first one. Needs a loaded zone and a state below the filtered count.
		missionsByZone = missionsByZone.Where((CombatCube x) => x.name.Contains("Gauntlet")).ToList();
		return missionsByZone[aGauntletState];
	}

	public Transform GetMissionTransform(int aMissionId)
	{
		CombatCube mission = GetMission(aMissionId);
		if ((bool)mission)
		{
			return mission.transform;
		}
		return null;
	}

	public void EnableLastMissionGlow(int aMissionID)
	{
		// The glow is only shown while the highest completed mission order is below 65.
		if (!(m_LastMissionGlowFX == null) && MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder < 65)
		{
			m_LastMissionGlowFX.SetActive(true);
			// The glow is parented to the mission and placed at its origin.
			m_LastMissionGlowFX.transform.SetParent(GetMissionTransform(aMissionID));
			m_LastMissionGlowFX.transform.localPosition = Vector3.zero;
		}
	}

	public void DisableLastMissionGlow()
	{
		if (!(m_LastMissionGlowFX == null))
		{
			m_LastMissionGlowFX.SetActive(false);
			// Parenting the glow back under the manager keeps it alive when the zone is destroyed.
			m_LastMissionGlowFX.transform.SetParent(base.transform);
			m_LastMissionGlowFX.transform.localPosition = Vector3.zero;
		}
	}

	public void SetMissionActive(int aMissionId)
	{
		CombatCube mission = GetMission(aMissionId);
		if ((bool)mission)
		{
			// The GameObject is activated before SetActiveCombatCube runs.
			mission.gameObject.SetActive(true);
			mission.SetActiveCombatCube();
		}
	}

	/// <summary>
	/// Has no null check, so a zone must be loaded.
	/// </summary>
	public ZoneVehicle GetCurrentZoneVehicle()
	{
		return m_CurrentZoneElements.ZoneVehicle;
	}

	public Transform FindGateByMissionId(Vector3 aFortrexPos, int aMissionId)
	{
		if ((bool)m_CurrentZoneElements)
		{
			return m_CurrentZoneElements.FindGateByMissionId(aFortrexPos, aMissionId);
		}
		return null;
	}

	protected void OnDestroy()
	{
		// Checked first so teardown does not reach for a ProgressionManager that isn't
		// instantiated.
		if (MonoSingleton<ProgressionManager>.IsInstantiated)
		{
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnNewWeeklyBossGeneratedDelegate -= RefreshBossGauntlet;
		}
		ScreenManager.OnScreenLoaded -= OnNewUILoaded;
		ScreenManager.OnScreenDestroyed -= OnUIUnloaded;
		// A pending arrow is hidden, because no later screen close will handle it.
		if (m_IndexForArrowOnNode != -1)
		{
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
		}
	}
}
