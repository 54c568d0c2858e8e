/*
 * Unlocks knights in ProgressionManager, replaces the party with a single chosen knight, and
 * toggles the combat auto-run bot object.
 */
using BelmeZa;

public class KnightCheatsPanel : CheatSectionPanel
{
	public void UnlockAaron()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Aaron);
	}

	public void UnlockAxel()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Axl);
	}

	public void UnlockLance()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
	}

	public void UnlockMacy()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Macy);
	}

	public void SelectAaron()
	{
		// Unlocking comes before ClearParty and AddPlayerToParty, so the knight is already
		// unlocked when it is added; the party ends up holding only Aaron.
		UnlockAaron();
		MonoSingleton<ProgressionManager>.Instance.ClearParty();
		MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Aaron);
	}

	public void SelectAxl()
	{
		UnlockAxel();
		MonoSingleton<ProgressionManager>.Instance.ClearParty();
		MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Axl);
	}

	public void SelectClay()
	{
		// Clay is always unlocked
		MonoSingleton<ProgressionManager>.Instance.ClearParty();
		MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Clay);
	}

	public void OnToggleAutoRunBot()
	{
		var autoRunBot = MonoSingleton<CombatManager>.Instance.m_AutoRunBot;
		// The toggle reads activeInHierarchy, not activeSelf. If a parent object is inactive, this
		// reads false, so the call always activates the bot object.
		autoRunBot.SetActive(!autoRunBot.activeInHierarchy);
	}

	public void UnlockAllKnights()
	{
		// Clay is always unlocked
		UnlockAxel();
		UnlockAaron();
		UnlockLance();
		UnlockMacy();

		// The Mech variants have no button of their own, so they are unlocked directly through
		// ProgressionManager.
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.AaronMech);
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.AxlMech);
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.LanceMech);
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.MacyMech);
	}
}
