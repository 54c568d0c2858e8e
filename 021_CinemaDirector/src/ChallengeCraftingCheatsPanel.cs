/*
 * Edits the challenge and crafting inventory from typed counts. It adds or removes studs by power
 * colour or by challenge rarity, sets challenge drop rates as percentages, grants random stud and
 * memory-bit amounts, and spends gems. Each button reads its InputField: empty text becomes 0, and
 * int.Parse throws on any non-integer text. All stud buttons go through the UpdateStud overloads.
 * Those overloads share the m_AddSign toggle, which decides whether a count is added or removed.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// public class ChallengeCraftingCheatsPanel.
/// </summary>
public class ChallengeCraftingCheatsPanel : CheatSectionPanel
{
    /// <summary>
    /// Drop-rate inputs hold whole percentages; "25" becomes a rate of 0.25.
    /// </summary>
    public InputField ChallengeBronzeRate = null;
    public InputField ChallengeSilverRate = null;
    public InputField ChallengeGoldRate = null;
	/// <summary>
	/// Stud count inputs, one per rarity and one per power colour, plus the gem count used by
	/// UseGem.
	/// </summary>
	public InputField m_AddGoldStud;
	public InputField m_AddSilverStud;
	public InputField m_AddBronzeStud;
	public InputField m_AddYellowStud;
	public InputField m_AddGreenStud;
	public InputField m_AddRedStud;
	public InputField m_AddBlueStud;
	public InputField m_AddWhiteStud;
	public InputField m_UseGem;
    public Text m_AddSignText;

	/// <summary>
	/// +1 means the stud buttons add and -1 means they remove. It starts at add and is only changed
	/// by SwitchAddSign.
	/// </summary>
	private int m_AddSign = 1;

	public void OnGive20ChallengeBitsClick()
	{
		// Random.Range with int arguments excludes the upper bound, so each call adds 0 to 4
		// studs. The eight calls together give at most 32 studs.
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.BLUE, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.RED, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.GREEN, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.WHITE, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.YELLOW, UnityEngine.Random.Range(0, 5), false);
		
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.BRONZE, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.SILVER, UnityEngine.Random.Range(0, 5), false);
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.GOLD, UnityEngine.Random.Range(0, 5), false);

		// Memory bits are granted in the range 0 to 99,999 and tagged with the cheat-menu economy
		// location.
		MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, UnityEngine.Random.Range(0, 100000), EEconomyEventLocation.CheatMenu);

	}

    public void SetChallengeBronzeRate()
    {
        // Parses an integer percentage and divides by 100.0f. For example, "40" gives 0.4 for
        // every bronze challenge reward. Text such as "12.5" makes int.Parse throw, and no rate is
        // set.
        float l_Rate = string.IsNullOrEmpty(ChallengeBronzeRate.text) ? 0 : (int.Parse(ChallengeBronzeRate.text)/100.0f);
        MonoSingleton<ChallengeManager>.Instance.SetDropRateToAllChallengeReward(EChallengeRarity.BRONZE, l_Rate);
        
    }

    public void SetChallengeSilverRate()
    {
        float l_Rate = string.IsNullOrEmpty(ChallengeSilverRate.text) ? 0 : (int.Parse(ChallengeSilverRate.text) / 100.0f);
        MonoSingleton<ChallengeManager>.Instance.SetDropRateToAllChallengeReward(EChallengeRarity.SILVER, l_Rate);
    }

    public void SetChallengeGoldRate()
    {
        float l_Rate = string.IsNullOrEmpty(ChallengeGoldRate.text) ? 0 : (int.Parse(ChallengeGoldRate.text) / 100.0f);
        MonoSingleton<ChallengeManager>.Instance.SetDropRateToAllChallengeReward(EChallengeRarity.GOLD, l_Rate);
    }


	#region Buttons

	public void AddGoldStud()
	{
		// Whatever the sign toggle says, the typed count is passed on unchanged. Empty text passes
		// 0.
		int l_count = string.IsNullOrEmpty(m_AddGoldStud.text) ? 0 : int.Parse(m_AddGoldStud.text);
		UpdateStud(EChallengeRarity.GOLD, l_count);
	}
	
	public void AddSilverStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddSilverStud.text) ? 0:int.Parse(m_AddSilverStud.text);
		UpdateStud(EChallengeRarity.SILVER, l_count);
	}

	public void AddBronzeStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddBronzeStud.text) ? 0:int.Parse(m_AddBronzeStud.text);
		UpdateStud(EChallengeRarity.BRONZE, l_count);
	}
	
	public void AddRedStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddRedStud.text) ? 0:int.Parse(m_AddRedStud.text);
		UpdateStud(EPowerColor.RED, l_count);
	}

	public void AddYellowStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddYellowStud.text) ? 0:int.Parse(m_AddYellowStud.text);
		UpdateStud(EPowerColor.YELLOW, l_count);
	}
	
	public void AddBlueStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddBlueStud.text) ? 0:int.Parse(m_AddBlueStud.text);
		UpdateStud(EPowerColor.BLUE, l_count);
	}

	public void AddWhiteStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddWhiteStud.text) ? 0:int.Parse(m_AddWhiteStud.text);
		UpdateStud(EPowerColor.WHITE, l_count);
	}

	public void AddGreenStud()
	{
		int l_count = string.IsNullOrEmpty(m_AddGreenStud.text) ? 0:int.Parse(m_AddGreenStud.text);
		UpdateStud(EPowerColor.GREEN, l_count);
	}

	public void UseGem()
	{
		int l_useGemCounter = string.IsNullOrEmpty(m_UseGem.text) ? 0:int.Parse(m_UseGem.text);
		// The parsed count goes to CraftingManager.UseAllGems; an empty field sends 0.
		MonoSingleton<CraftingManager>.Instance.UseAllGems(l_useGemCounter);
	}
	#endregion //Buttons

	/// <summary>
	/// Adds the count to the given colour when m_AddSign is positive; otherwise removes that same
	/// count.
	/// </summary>
	private void UpdateStud(EPowerColor ePowerColor, int aCount)
	{
		if (m_AddSign > 0)
			InventoryManager.Challenge.AddStudsWithQuantity(ePowerColor, aCount, false);
		else
			InventoryManager.Challenge.RemoveStuds(ePowerColor, aCount);

	}
	/// <summary>
	/// Same add-or-remove choice as the colour overload, keyed by challenge rarity.
	/// </summary>
	private void UpdateStud(EChallengeRarity eChallengeRarity, int aCount)
	{
		if (m_AddSign > 0)
			InventoryManager.Challenge.AddStudsWithQuantity(eChallengeRarity, aCount, false);
		else
			InventoryManager.Challenge.RemoveStuds(eChallengeRarity, aCount);
	}

	public void SwitchAddSign()
	{
		// Multiplying by -1 flips between 1 and -1. The label is then set to match, so the button
		// text always reflects the mode used next.
		m_AddSign *= -1;
		if (m_AddSign > 0)
			m_AddSignText.text = "Add";
		else
			m_AddSignText.text = "Remove";
	}
}
