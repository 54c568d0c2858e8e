/*
 * Gives the player blueprints, MemoryBit currency and challenge unlock bits from cheat buttons.
 * Inspector-filled lists of RData hold the blueprints: one list per knight for standard
 * blueprints, one per knight for Mech blueprints, and one per knight and vehicle part slot. The
 * click handlers walk these lists and pass each entry's target, cast to Blueprint, to the private
 * single-blueprint GiveBlueprint. That method is the only place here where blueprints reach
 * InventoryManager, and it filters what it adds. Currency and challenge bits bypass it and go
 * straight to the wallet and the challenge inventory.
 */
using System.Collections.Generic;
using BelmeZa;

public class InventoryCheatPanel : CheatSectionPanel
{
	/// <summary>
	/// The single blueprint given by OnGiveSpecificBlueprint; it must be assigned, since its target
	/// is read without a null check.
	/// </summary>
	public RData		m_SpecificBlueprint;
	/// <summary>
	/// Standard blueprint lists per knight, walked by OnGiveBlueprintClick only when that knight
	/// type is unlocked.
	/// </summary>
	public List<RData>	m_ClayBluePrint;
	public List<RData>	m_AaronBluePrint;
	public List<RData>	m_LanceBluePrint;
	public List<RData>	m_AxlBluePrint;
	public List<RData>	m_MacyBluePrint;
	/// <summary>
	/// Mech blueprint lists, gated in OnGiveMechBlueprintClick on the Mech knight type's own unlock
	/// state, not on the base knight's.
	/// </summary>
	public List<RData>	m_ClayMechBluePrint;
	public List<RData>	m_AaronMechBluePrint;
	public List<RData>	m_LanceMechBluePrint;
	public List<RData>	m_AxlMechBluePrint;
	public List<RData>	m_MacyMechBluePrint;



	/// <summary>
	/// Vehicle part blueprint lists, three slots per knight; the part handlers give these with no
	/// unlock check, and only the part-built check in GiveBlueprint(Blueprint) decides what is
	/// added.
	/// </summary>
	public List<RData>	m_ClayVehiculePart1Blueprint;
	public List<RData>	m_ClayVehiculePart2Blueprint;
	public List<RData>	m_ClayVehiculePart3Blueprint;
	public List<RData>	m_LanceVehiculePart1Blueprint;
	public List<RData>	m_LanceVehiculePart2Blueprint;
	public List<RData>	m_LanceVehiculePart3Blueprint;
	public List<RData>	m_MacyVehiculePart1Blueprint;
	public List<RData>	m_MacyVehiculePart2Blueprint;
	public List<RData>	m_MacyVehiculePart3Blueprint;
	public List<RData>	m_AxlVehiculePart1Blueprint;
	public List<RData>	m_AxlVehiculePart2Blueprint;
	public List<RData>	m_AxlVehiculePart3Blueprint;
	public List<RData>	m_AaronVehiculePart1Blueprint;
	public List<RData>	m_AaronVehiculePart2Blueprint;
	public List<RData>	m_AaronVehiculePart3Blueprint;

	/// <summary>
	/// Each knight type is tested on its own, so only unlocked knights' lists are walked; with only
	/// Clay and Lance unlocked, for example, just those two lists are given.
	/// </summary>
	public void OnGiveBlueprintClick()
	{
		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Clay))
		{
			GiveBlueprint(m_ClayBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Lance))
		{
			GiveBlueprint(m_LanceBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Aaron))
		{
			GiveBlueprint(m_AaronBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Axl))
		{
			GiveBlueprint(m_AxlBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Macy))
		{
			GiveBlueprint(m_MacyBluePrint);
		}
	}

	public void OnGiveMechBlueprintClick()
	{
		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.ClayMech))
		{
			GiveBlueprint(m_ClayMechBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.LanceMech))
		{
			GiveBlueprint(m_LanceMechBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AaronMech))
		{
			GiveBlueprint(m_AaronMechBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AxlMech))
		{
			GiveBlueprint(m_AxlMechBluePrint);
		}

		if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.MacyMech))
		{
			GiveBlueprint(m_MacyMechBluePrint);
		}
	}

	/// <summary>
	/// Walks one list and skips null RData entries. The inner call resolves to the Blueprint
	/// overload because its argument is typed Blueprint.
	/// </summary>
	private void GiveBlueprint(List<RData> blueprintList)
	{
		// Convert.ToInt32(1) makes this outer loop run exactly one pass; a higher count would
		// repeat the whole list, and every repeat would still go through the filter in the
		// single-blueprint overload.
		for (int loop = 0; loop < System.Convert.ToInt32(1); loop++)
					{
						for (int i = 0; i < blueprintList.Count; i++)
						{
							if (blueprintList[i] != null)
							{
								// If the target is not a Blueprint, the as cast yields null, and
								// that null is what is passed on.
								GiveBlueprint(blueprintList[i].target as Blueprint);
							}
						}
					}
	}

	public void OnGive1kMemoryBitsClick()
	{
		// Adds 10,000,000 MemoryBit and tags the economy event with the CheatMenu location.
		MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, 10000000, EEconomyEventLocation.CheatMenu);
	}

	public void OnGiveSpecificBlueprint()
	{
		// No unlock check is made here; the blueprint still goes through the same filter as the
		// list handlers.
		GiveBlueprint(m_SpecificBlueprint.target as Blueprint);
	}

	/// <summary>
	/// AddStudsWithQuantity is called through two overloads, one keyed by power colour and one by
	/// challenge rarity, so five colours and three rarities each receive 20.
	/// </summary>
	public void OnGive20ChallengeBitsClick()
	{
		// Give 20 challenge unlock bit for every color
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.BLUE, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.RED, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.GREEN, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.WHITE, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.YELLOW, 20);

		// Give 20 challenge unlock bit for each rarity
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.BRONZE, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.SILVER, 20);
		InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.GOLD, 20);
	}

	public void OnGiveAllVehicleBluePrintsClick()
	{
		// Runs three passes, and each pass calls all fifteen part handlers in the order Clay,
		// Lance, Macy, Axl, Aaron. Whether a later pass adds anything depends on the part-built
		// check in GiveBlueprint(Blueprint), which is repeated for every blueprint on every pass.
		for (int loop = 0; loop < System.Convert.ToInt32(3); loop++)
		{
			// Give Clay
			OnGiveClayVehiculePart1Blueprints();
			OnGiveClayVehiculePart2Blueprints();
			OnGiveClayVehiculePart3Blueprints();

			// Give Lance
			OnGiveLanceVehiculePart1Blueprints();
			OnGiveLanceVehiculePart2Blueprints();
			OnGiveLanceVehiculePart3Blueprints();

			// Give Macy
			OnGiveMacyVehiculePart1Blueprints();
			OnGiveMacyVehiculePart2Blueprints();
			OnGiveMacyVehiculePart3Blueprints();

			// Give Axl
			OnGiveAxlVehiculePart1Blueprints();
			OnGiveAxlVehiculePart2Blueprints();
			OnGiveAxlVehiculePart3Blueprints();

			// Give Aaron
			OnGiveAaronVehiculePart1Blueprints();
			OnGiveAaronVehiculePart2Blueprints();
			OnGiveAaronVehiculePart3Blueprints();
		}
	}

	// Give Clay
	public void OnGiveClayVehiculePart1Blueprints()
	{
		// Give other parts
		for (int i = 0; i < m_ClayVehiculePart1Blueprint.Count; i++)
		{
			// Each entry's target goes straight to the single-blueprint overload; the knight is
			// not checked for being unlocked.
			GiveBlueprint(m_ClayVehiculePart1Blueprint[i].target as Blueprint);
		}
	}

	public void OnGiveClayVehiculePart2Blueprints()
				{
					// Give other parts
					for (int i = 0; i < m_ClayVehiculePart2Blueprint.Count; i++)
					{
						// Same walk as the first slot, over the second part slot list.
						GiveBlueprint(m_ClayVehiculePart2Blueprint[i].target as Blueprint);
					}
				}

	public void OnGiveClayVehiculePart3Blueprints()
				{
					// Give other parts
					for (int i = 0; i < m_ClayVehiculePart3Blueprint.Count; i++)
					{
						// Same walk over the third part slot list.
						GiveBlueprint(m_ClayVehiculePart3Blueprint[i].target as Blueprint);
					}
				}

	// Give Lance
	public void OnGiveLanceVehiculePart1Blueprints()
	{
		// Give other parts
		for (int i = 0; i < m_LanceVehiculePart1Blueprint.Count; i++)
		{
			// Lance's first slot, given the same way as Clay's.
			GiveBlueprint(m_LanceVehiculePart1Blueprint[i].target as Blueprint);
		}
	}

	public void OnGiveLanceVehiculePart2Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_LanceVehiculePart2Blueprint.Count; i++)
						{
							GiveBlueprint(m_LanceVehiculePart2Blueprint[i].target as Blueprint);
						}
					}

	public void OnGiveLanceVehiculePart3Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_LanceVehiculePart3Blueprint.Count; i++)
						{
							GiveBlueprint(m_LanceVehiculePart3Blueprint[i].target as Blueprint);
						}
					}

	// Give Macy
	public void OnGiveMacyVehiculePart1Blueprints()
	{
		// Give other parts
		for (int i = 0; i < m_MacyVehiculePart1Blueprint.Count; i++)
		{
			// Macy's first slot, given the same way as Clay's.
			GiveBlueprint(m_MacyVehiculePart1Blueprint[i].target as Blueprint);
		}
	}

	public void OnGiveMacyVehiculePart2Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_MacyVehiculePart2Blueprint.Count; i++)
						{
							GiveBlueprint(m_MacyVehiculePart2Blueprint[i].target as Blueprint);
						}
					}

	public void OnGiveMacyVehiculePart3Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_MacyVehiculePart3Blueprint.Count; i++)
						{
							GiveBlueprint(m_MacyVehiculePart3Blueprint[i].target as Blueprint);
						}
					}

	// Give Axl
	public void OnGiveAxlVehiculePart1Blueprints()
	{
		// Give other parts
		for (int i = 0; i < m_AxlVehiculePart1Blueprint.Count; i++)
		{
			// Axl's first slot, given the same way as Clay's.
			GiveBlueprint(m_AxlVehiculePart1Blueprint[i].target as Blueprint);
		}
	}

	public void OnGiveAxlVehiculePart2Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_AxlVehiculePart2Blueprint.Count; i++)
						{
							GiveBlueprint(m_AxlVehiculePart2Blueprint[i].target as Blueprint);
						}
					}

	public void OnGiveAxlVehiculePart3Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_AxlVehiculePart3Blueprint.Count; i++)
						{
							GiveBlueprint(m_AxlVehiculePart3Blueprint[i].target as Blueprint);
						}
					}

	// Give Aaron
	public void OnGiveAaronVehiculePart1Blueprints()
	{
		// Give other parts
		for (int i = 0; i < m_AaronVehiculePart1Blueprint.Count; i++)
		{
			// Aaron's first slot, given the same way as Clay's.
			GiveBlueprint(m_AaronVehiculePart1Blueprint[i].target as Blueprint);
		}
	}

	public void OnGiveAaronVehiculePart2Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_AaronVehiculePart2Blueprint.Count; i++)
						{
							GiveBlueprint(m_AaronVehiculePart2Blueprint[i].target as Blueprint);
						}
					}

	public void OnGiveAaronVehiculePart3Blueprints()
					{
						// Give other parts
						for (int i = 0; i < m_AaronVehiculePart3Blueprint.Count; i++)
						{
							// Aaron's third slot is the last list walked in each pass of
							// OnGiveAllVehicleBluePrintsClick.
							GiveBlueprint(m_AaronVehiculePart3Blueprint[i].target as Blueprint);
						}
					}

	/// <summary>
	/// Every give path in this panel ends here. The blueprint's runtime type picks the rule:
	/// vehicle blueprints use the part-built check, and all others use LootManager's reward
	/// validity.
	/// </summary>
	private void GiveBlueprint(Blueprint aBlueprint)
	{
		// Can't give piece of the room as we don't have bluperint anymore
		if (aBlueprint is VehicleBlueprint)
		{
			// The check uses the blueprint's own part type and knight. A blueprint for a part
			// already built for Clay is dropped, while another knight's blueprint for the same
			// part type is still added if that knight has not built it.
			if (!ProgressionManager.GarageProgressionManager.IsVehiclePartBuildedForKnight((aBlueprint as VehicleBlueprint).m_VehiclePartType, aBlueprint.m_Knight))
			{
				MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(aBlueprint, EEconomyEventLocation.CheatMenu);
			}
		}
		// We don't want the player to obtain multiples blueprint of the same equipment
		else if (MonoSingleton<LootManager>.Instance.IsValidEquipmentRewardBlueprint(aBlueprint))
		{
			// Both branches add with the CheatMenu economy location.
			MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(aBlueprint, EEconomyEventLocation.CheatMenu);
		}
	}
}
