/*
 * Keeps the active notification flows, each defined in the inspector as an ordered list of steps,
 * and answers whether a step should show an icon. A step is active when a current flow contains it
 * and, if the step names a blueprint, that blueprint's knight matches or differs from the viewed
 * knight as the step requires. Checking a flow's last step can remove the flow. Screen events keep
 * the viewed knight and garage manager current, and active flows go to and from save data.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;


public class NotifIconManager : MonoSingleton<NotifIconManager>, ISavedGameDataApplicator
{
	private const int GEM_FIRST_STEP = 54;
	private const int GEM_FIRST_FLOW = 36;
	private const int GEM_TIER_COUNT = 5;

	public List<NotifIconFlow>	m_Flow;
	public List<NotifIconStep>	m_Step;

	public float m_DebugRandomNotifChance = 0.5f; 

	private List<ENotifIconFlow> m_CurrentFlow = new List<ENotifIconFlow>();
	private GarageManager m_GarageManager;
	private EKnightType m_EquipmentKnight = EKnightType.None;

	public List<ENotifIconFlow> CurrentFlow { get { return m_CurrentFlow; } }

	/// <summary>
	/// Each gem colour, counted from 1, gets GEM_TIER_COUNT consecutive ids after GEM_FIRST_STEP;
	/// colour 2, tier 3 gives 54 + 1*5 + 3 = 62.
	/// </summary>
	public static ENotifIconStep GetGemNotifIconStep(Gem aGem)
	{
		return (ENotifIconStep)(GEM_FIRST_STEP + ((int)aGem.m_Color - 1) * GEM_TIER_COUNT + (int)aGem.m_Tier);
	}

	/// <summary>
	/// Uses the same layout as the step ids but is based at GEM_FIRST_FLOW, so colour 1, tier 0
	/// gives 36.
	/// </summary>
	private static ENotifIconFlow GetGemNotifIconFlow(Gem aGem)
	{
		return (ENotifIconFlow)(GEM_FIRST_FLOW + ((int)aGem.m_Color - 1) * GEM_TIER_COUNT + (int)aGem.m_Tier);
	}

	protected override void Init()
	{
	}

	private void Start()
	{
		ScreenManager.OnScreenLoaded += OnUILoaded;
		ScreenManager.OnScreenDestroyed += OnUIUnloaded;
	}

    /// <summary>
    /// The ScreenManager events are static, so unsubscribing stops them calling into this destroyed
    /// instance.
    /// </summary>
    protected void OnDestroy()
    {
        ScreenManager.OnScreenLoaded -= OnUILoaded;
        ScreenManager.OnScreenDestroyed -= OnUIUnloaded;
        base.OnDestroy();
    }

	public NotifIconStep GetStepData(ENotifIconStep aStep)
	{
		for (int i = 0; i < m_Step.Count; ++i)
		{
			if (m_Step[i].m_Step == aStep)
				return m_Step[i];
		}
		return null;
	}

	public bool CheckAnyStepActive(List<ENotifIconStep> aStep, bool aCanRemoveFlow = true)
	{
		bool hasOneDone = false;
		// Every step is checked without stopping at the first hit, so each one's last-step removal
		// still happens.
		for(int i=0; i<aStep.Count; ++i)
		{
			if(CheckStepActive(aStep[i], aCanRemoveFlow))
				hasOneDone = true;
		}
		
		return hasOneDone;
	}

	public bool CheckStepActive(ENotifIconStep aStep, bool aCanRemoveFlow = true)
	{
		ENotifIconFlow flow = GetFirstValidFlow(aStep);

		// A flow's last step still reports active on this call even though the flow is removed, so
		// later calls for it return false.
		if (aCanRemoveFlow && IsLastStep(flow, aStep)) // Remove the icon that signal it's done
			RemoveFlow(flow);

		return flow != ENotifIconFlow.None;
	}

	public ENotifIconFlow GetFirstValidFlow(ENotifIconStep aStep)
	{
		// Expects every step that appears in a current flow to have an entry in m_Step, since step
		// is dereferenced without a null check.
		NotifIconFlow containFlow = GetFirstFlowWithStepData(aStep);

		if (containFlow == null)
			return ENotifIconFlow.None;
		
		NotifIconStep step = GetStepData(aStep);

		if (RData.IsNullOrEmpty(step.m_Blueprint) || (step.m_Blueprint.target as Blueprint) == null)
			return containFlow.m_Flow;                                                                                  

		Blueprint blueprint = step.m_Blueprint.target as Blueprint;
		EKnightType controlledKnightType = m_EquipmentKnight;

		// When the garage screen is up, the knight shown in its menu takes precedence over the
		// knight from the upgrade screens.
		if (m_GarageManager != null && m_GarageManager.GarageScreen != null && m_GarageManager.GarageScreen.m_MenuPart != null)
			controlledKnightType = m_GarageManager.GarageScreen.m_MenuPart.GetKnightVehicleShown();

		// With m_ActivateOnKnightRequired set, the blueprint's knight must match the viewed one;
		// without it, the knight must differ.
		if (blueprint.m_Knight == controlledKnightType && step.m_ActivateOnKnightRequired ||
		    blueprint.m_Knight != controlledKnightType && !step.m_ActivateOnKnightRequired)
			return containFlow.m_Flow;

		return ENotifIconFlow.None;
	}

	private NotifIconFlow GetFirstFlowWithStepData(ENotifIconStep aStep)
	{
		// Flows are searched in the order they were added, so the earliest active flow containing
		// the step wins.
		for (int i = 0; i < m_CurrentFlow.Count; ++i)
		{
			NotifIconFlow icon = GetFlow(m_CurrentFlow[i]);

			for (int j = 0; j < icon.m_Steps.Count; ++j)
			{
				ENotifIconStep step = icon.m_Steps[j];

				if (step == aStep)
					return icon;
			}
		}
		
		return null;
	}

	private bool IsLastStep(ENotifIconFlow aFlow, ENotifIconStep aStep)
	{
		if (aFlow == ENotifIconFlow.None)
			return false;

		for (int i = 0; i < m_Flow.Count; ++i)
		{
			if (m_Flow[i].m_Flow == aFlow)
			{
				List<ENotifIconStep> steps = m_Flow[i].m_Steps;
				return steps[steps.Count - 1] == aStep;
			}
		}

		return false;
	}

	private NotifIconFlow GetFlow(ENotifIconFlow aFlowId)
	{
		for (int i = 0; i < m_Flow.Count; ++i)
		{
			if (m_Flow[i].m_Flow == aFlowId)
				return m_Flow[i];
		}

		return null;
	}

	public void AddFlow(ENotifIconFlow aFlow)
	{
		if (m_CurrentFlow.Contains(aFlow))
			return;

		m_CurrentFlow.Add(aFlow);
	}

	public void AddFlow(Gem aGem)
	{
		AddFlow(GetGemNotifIconFlow(aGem));
	}

	public void RemoveFlow(ENotifIconFlow aFlow)
	{
		m_CurrentFlow.Remove(aFlow);
	}

	public void RemoveFlow(Gem aGem)
	{
		RemoveFlow(GetGemNotifIconFlow(aGem));
	}

	private void OnEquipmentKnightChanged(EKnightType aNewKnight)
	{
		m_EquipmentKnight = aNewKnight;
	}

	#region ScreenManager callback

	protected virtual void OnUILoaded(RData aScreenData, UIScreen aScreen)
	{
		// Both upgrade screens subscribe to knight changes and seed the current knight, while the
		// garage screen only stores its manager.
		if (aScreenData == EScreenMap.Value[EScreen.KnightUpgradeScreen].m_Screen)
		{
			EquipmentKnigthSpawnManager.Instance.OnKnightPartyInitializationCompleted += OnEquipmentKnightChanged;
			EquipmentKnigthSpawnManager.Instance.OnKnightChanged += OnEquipmentKnightChanged;
			m_EquipmentKnight = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;
		}
		else if (aScreenData == EScreenMap.Value[EScreen.MechUpgradeScreen].m_Screen)
		{
			EquipmentKnigthSpawnManager.Instance.OnKnightPartyInitializationCompleted += OnEquipmentKnightChanged;
			EquipmentKnigthSpawnManager.Instance.OnKnightChanged += OnEquipmentKnightChanged;
			m_EquipmentKnight = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;
		}
        else if (aScreenData == EScreenMap.Value[EScreen.GarageScreen].m_Screen)
        {
			m_GarageManager = GarageManager.Instance;
        }
    }

	protected virtual void OnUIUnloaded(RData aScreenData, UIScreen aScreen)
	{
		if (aScreenData == EScreenMap.Value[EScreen.KnightUpgradeScreen].m_Screen)
		{
			EquipmentKnigthSpawnManager.Instance.OnKnightPartyInitializationCompleted -= OnEquipmentKnightChanged;
			EquipmentKnigthSpawnManager.Instance.OnKnightChanged -= OnEquipmentKnightChanged;
			m_EquipmentKnight = EKnightType.None;
		}
        else if (aScreenData == EScreenMap.Value[EScreen.GarageScreen].m_Screen)
        {
			m_GarageManager = null;
        }
    }
    #endregion

    #region ISavedGameDataApplicator

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		List<ENotifIconFlow> notifFlow = aSaveData.m_NotifIcon.m_Flow;
		
		// Saved flows are added to the ones already active, skipping duplicates, so nothing
		// already active is dropped.
		for(int i=0;i<notifFlow.Count; ++i)
		{
			if(NotifIconManager.Instance.CurrentFlow.Contains(notifFlow[i]))
				continue;

			NotifIconManager.Instance.CurrentFlow.Add(notifFlow[i]);
		}
	}
	
	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		// Copies the list so later changes to the active flows do not alter the save data.
		aSaveData.m_NotifIcon.m_Flow = new List<ENotifIconFlow>(m_CurrentFlow);
	}
	
	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		List<ENotifIconFlow> mergedFlow = aMergedSaveData.m_NotifIcon.m_Flow;
		// The merged list is replaced by the flows of one source, local when it is the newest and
		// cloud otherwise, with duplicates removed; the two sources are not combined.
		List<ENotifIconFlow> sourceFlow = aLocalSaveData.IsNewest(aMergedSaveData) ? aLocalSaveData.m_NotifIcon.m_Flow : aCloudSaveData.m_NotifIcon.m_Flow;
		ENotifIconFlow      dataToMerge;
		
		int count = sourceFlow.Count;
		
		mergedFlow.Clear();
		for(int i=0; i<count; ++i)
		{
			dataToMerge = sourceFlow[i];
			
			if(!mergedFlow.Contains(dataToMerge))
				mergedFlow.Add(dataToMerge);
		}
		
	}
	#endregion
}
