/*
 * A screen tutorial step that completes once the player finishes power selection and launches a
 * battle. Restart preparation watches screen loads; when the power selector loads, the step hooks
 * its selection-finished event, then on launch unhooks both handlers and validates.
 */
using UnityEngine;

using BelmeZa;

public class WaitStartMissionTutorialStep : ScreenTutorialStep
{
	public RData m_MissionDataRData;
	private MissionData m_MissionData;
	private PowerSelectorCollection m_PowerSelector;

	public void PrepareFromBattleTutorialStepRestart()
	{
		// Removing first keeps repeated restarts from registering the handler twice.
		BelmeZa.ScreenManager.OnScreenLoaded -= OnPowerSelectorScreenLoaded;
		BelmeZa.ScreenManager.OnScreenLoaded += OnPowerSelectorScreenLoaded;
	}

	private void OnPowerSelectorScreenLoaded( RData aScreenData, UIScreen aScreen )
	{
		if ( aScreen is PowerSelectorCollection )
		{
			m_PowerSelector = ( aScreen as PowerSelectorCollection );
			m_PowerSelector.OnSelectionFinished += OnBattleLaunch;
		}
	}

	private void OnBattleLaunch()
	{
		m_PowerSelector.OnSelectionFinished -= OnBattleLaunch;
		BelmeZa.ScreenManager.OnScreenLoaded -= OnPowerSelectorScreenLoaded;
		ValidateCompletion();
	}
		
	public override MissionData GetCurrentMissionData()
	{
		if ( m_MissionData == null )
		{
			// Resolved from the serialized reference once, then cached.
			m_MissionData = m_MissionDataRData.target as MissionData;
		}

		return m_MissionData;
	}
}
