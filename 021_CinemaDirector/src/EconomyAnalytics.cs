using System;
using System.Diagnostics;
using UnityEngine;

/**
 * A part of the code that is taking care of all the events that are realted to:
 *		- Memory Bits earning and spending
 *		- LEGO Studs earning and spending
 *		- Blueprints earning and spending
 */
public class EconomyAnalytics
{
	// Local counters
	public int m_TotalGemCrafted					= 0;
	public int m_TotalKnightBlueprintSpent			= 0;
	public int m_TotalMechBlueprintSpent			= 0;

	/**
	 * Storing a reference to shared manager object
	 */
	private AnalyticsManager m_Manager				= null;

	/**
	 * Class constructor
	 */
	public EconomyAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

#region Events
	/**
	 * Logging event that player earned some Memory Bits with following parameters:
	 *		- How much -				Realtive amount of memory bites (grouped according to Data Factography)
	 *		- Balance after -			Realtive amount of owned memory bites after earning memory bites (grouped according to Data Factography)
	 *		- Earned where -			Where exactly did player earned memory bites
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogAddedMemoryBitsEvent(int aMemoryBitsEarned, int aBalanceAfter, EEconomyEventLocation aEarnedWhere)
	{
		string[] lParameters;
		EMemoryBitsOwn lBalanceGroup = AnalyticsManager.ProgressionAnalytics.GroupMemoryBitsOwn(aBalanceAfter);
		EMemoryBitsSmallAmount lEarnedMemoryGroup = AnalyticsManager.ProgressionAnalytics.GroupMemoryBitsSmallAmount(aMemoryBitsEarned);

		m_Manager.CreateParameterArray(4, out lParameters, true);
		m_Manager.SetupParameter("How much", lEarnedMemoryGroup.ToString(), 2, ref lParameters);
		m_Manager.SetupParameter("Balance after", lBalanceGroup.ToString(), 3, ref lParameters);
		m_Manager.SetupParameter("Earned where", aEarnedWhere.ToString(), 4, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.MemoryBitsEarned, lParameters);
	}

	/**
	 * Logging event that player spent some Memory Bits with following parameters:
	 *		- How much -				Realtive amount of spent memory bites (grouped according to Data Factography)
	 *		- Balance after -			Realtive amount of owned memory bites after spending memory bites (grouped according to Data Factography)
	 *		- Spent where -				Where exactly did player spent memory bites
	 *		- Playtime Total -			Realtive amount of playtime required for the first earning of memory bits (grouped accroding to Factography)
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogSpentMemoryBitsEvent(int aMemorySpent, int aBalanceAfter, EEconomyEventLocation aEarnedWhere)
	{
		string[] lParameters;
		// Playtime is taken from the session total in seconds and sent only as a group, not a raw
		// value.
		TimeSpan lPlayTime = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
		EPlayTimeGrouping lPlayTimeGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(lPlayTime);
		EMemoryBitsOwn lBalanceGroup = AnalyticsManager.ProgressionAnalytics.GroupMemoryBitsOwn(aBalanceAfter);
		EMemoryBitsSmallAmount lSpentMemoryGroup = AnalyticsManager.ProgressionAnalytics.GroupMemoryBitsSmallAmount(aMemorySpent);

		m_Manager.CreateParameterArray(5, out lParameters, true);
		m_Manager.SetupParameter("How much", lSpentMemoryGroup.ToString(), 2, ref lParameters);
		m_Manager.SetupParameter("Balance after", lBalanceGroup.ToString(), 3, ref lParameters);
		m_Manager.SetupParameter("Spent where", aEarnedWhere.ToString(), 4, ref lParameters);
		m_Manager.SetupParameter("Playtime", lPlayTimeGrouping.ToString(), 5, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.MemoryBitsSpent, lParameters);
	}

	/**
	 * Logging that player spent blueprints for purchasing new vehicle or battlesuit and also additional parameters:
	 *		- Blue Print Type -			Which type of blueprint was spent
	 *		- Playtime Total -			Realtive amount of playtime required for the first earning of memory bits (grouped accroding to Factography)
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogSpentBluePrintEvent(string aBluePrintSpent)
	{
		string[] lParameters;
		TimeSpan lPlayTime = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
		EPlayTimeGrouping lPlayTimeGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(lPlayTime);
		m_Manager.CreateParameterArray(3, out lParameters, true);
		m_Manager.SetupParameter("Blue print type", aBluePrintSpent, 2, ref lParameters);
		m_Manager.SetupParameter("Playtime", lPlayTimeGrouping.ToString(), 3, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.BluePrintSpent, lParameters);
	}

	/**
	 * Log event that player crafted a gem
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogCraftedGem(Gem aGem)
	{
		m_TotalGemCrafted++;
		string[] lParameters;
		m_Manager.CreateParameterArray(4, out lParameters, true);
		m_Manager.SetupParameter("Color", aGem.m_Color.ToString(), 2, ref lParameters);
		m_Manager.SetupParameter("Level", aGem.m_Tier.ToString(), 3, ref lParameters);
		// The name varies by color, so each color gets its own parameter holding the tier.
		m_Manager.SetupParameter(aGem.m_Color.ToString() + " Gems", aGem.m_Tier.ToString(), 4, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.CraftingGem, lParameters);
	}

	/**
	 * Log event that player earned important item
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogAddItemToInventory(string aItemName, EEconomyEventLocation aEarnedWhere)
	{
		// Create item earning analytics event
		string[] lParameters;
		m_Manager.CreateParameterArray(3, out lParameters, true);
		m_Manager.SetupParameter("What", aItemName, 2, ref lParameters);
		m_Manager.SetupParameter("Where", aEarnedWhere.ToString(), 3, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.InventoryGained, lParameters);
	}

	/**
	 * Log event that player built a vehicle
	 * */
	public void LogVehicleBuilt(EKnightType aKnightType)
	{
		// Create item earning analytics event
		string[] lParameters;
		m_Manager.CreateParameterArray(2, out lParameters, true);
		m_Manager.SetupParameter("Vehicle Built Type", aKnightType.ToString(), 2, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.VehicleBuiltType, lParameters);
	}

	/**
	 * Log event that when player collects LEGO Studs
	 */
	[Conditional("ENABLE_ANALYTICS")]
	public void LogStudCollected(string aItemName)
	{
		// Create item earning analytics event
		string[] lParameters;
		m_Manager.CreateParameterArray(2, out lParameters, true);
		m_Manager.SetupParameter("Type of Stud", aItemName, 2, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.LegoStudCollected, lParameters);
	}

	/**
	 * Log event that when player clicks on Log In button
	 */
	public void LogLegoIdLogIn(string aFrom)
    {
		// Create item earning analytics event
		string[] lParameters;
		m_Manager.CreateParameterArray(3, out lParameters, true);
		m_Manager.SetupParameter("From", aFrom, 2, ref lParameters); // From parameter
		m_Manager.SetupParameter("Incentive Popup", AnalyticsManager.ProgressionAnalytics.IncentivePopUpPopped.ToString(), 
				3, ref lParameters); // IncentivePopupPop
		m_Manager.LogEventWithParameters(AnalyticsEvent.LegoIDLogIn, lParameters);
    }

#endregion
}
