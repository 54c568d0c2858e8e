/*
 * Runs battle cheats straight against the scene's singleton managers: knocking out or freezing
 * enemies, healing, boosting or killing the controlled knight, charging or cancelling powers,
 * repairing the mech and forcing a win. Update also polls the Q key, so enemies can be knocked out
 * without opening the panel. Only some methods first check that a CombatManager instance exists;
 * the others assume a battle is running.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.ObjectModel;

/// <summary>
/// public class BattleCheatsPanel.
/// </summary>
public class BattleCheatsPanel : CheatSectionPanel
{
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// Unity calls Update only while this component is enabled and active, so the Q shortcut
		// only works while the panel object is active.
		if(Input.GetKeyDown(KeyCode.Q))
		{
			this.KillAllEnemies();
		}
	}

	/// <summary>
	/// kill all enemies.
	/// </summary>
	public void KillAllEnemies()
	{
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            ReadOnlyCollection<CharacterController> l_EnemiesControllers = MonoSingleton<CombatManager>.Instance.GetEnemyList();
            // Walks from last to first so that, if knocking out an enemy shrinks the list this
            // read-only view wraps, the indices still to be visited stay valid.
            for (int i = l_EnemiesControllers.Count - 1; i >= 0; i--)
            {
                l_EnemiesControllers[i].GoKO();
            }
        }
	}

	public void HealKnights()
	{
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            MonoSingleton<CombatManager>.Instance.HealCheat();
        }
	}

	public void ChargePowers()
	{
		// int.MaxValue asks for the largest possible charge in a single call.
		MonoSingleton<PowerActivationManager>.Instance.ChargePower(int.MaxValue);
	}

	public void CancelPowers()
	{
		MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
	}

	public void BoostKnightHP()
	{
		// MaxHP is raised before HP, so HP never holds a value above the current maximum between
		// the two assignments.
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().MaxHP = int.MaxValue;
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().HP = int.MaxValue;
	}

	public void BoostKnightAttack()
	{
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().HackMinDamage();
        // The cheat screen is closed after the attack hack, unlike the other cheats here, which
        // leave it open.
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CheatScreen);
	}

	public void KillKnight()
	{
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            KnightController l_ControlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
            // A hit of 10,000,000 damage with a null second argument is meant to exceed any knight
            // HP; it goes through the normal ReceiveHit path instead of setting HP directly.
            l_ControlledKnight.ReceiveHit(new HitData(10000000, null));
        }
	}

    public void RepairMech()
    {
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            MonoSingleton<CombatManager>.Instance.RepairMech();
        }
    }

	public void StopAllEnemies()
	{
		foreach(CharacterController l_EnemyController in MonoSingleton<CombatManager>.Instance.GetEnemyList())
		{
			// Every enemy gets the same crowd-control entry at MAX priority, labelled "cheat
			// freeze".
			l_EnemyController.GetCrowdControlled(new CrowdControlledInfo("cheat freeze", null, ECrowdControlPriority.MAX));
		}
	}

	public void WinBattle()
	{
        // Non-arena battles call OnFightWon and then check challenges. Arena battles record the
        // result on ArenaProgression before OnFightWon. If CombatManager is not instantiated,
        // neither branch runs.
        if (MonoSingleton<CombatManager>.IsInstantiated && MonoSingleton<CombatManager>.Instance.MissionData.BattleType != EBattleType.ARENA)
        {
            MonoSingleton<CombatManager>.Instance.OnFightWon(0);
            MonoSingleton<ChallengeManager>.Instance.CheckIfChallengeCompleted(false);
        }
        else if (MonoSingleton<CombatManager>.IsInstantiated && MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            MonoSingleton<ProgressionManager>.Instance.ArenaProgression.SetBattleResult(true);
            MonoSingleton<CombatManager>.Instance.OnFightWon(0);
        }
	}
}
