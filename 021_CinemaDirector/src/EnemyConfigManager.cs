/*
 * Inspector-set singleton holding health, attack and size multiplier ranges for mini-bosses and
 * elite mini-bosses, where, per the tooltips, 1.0 means 100% and 2.0 means 200%.
 */
using UnityEngine;
using BelmeZa;

public class EnemyConfigManager : MonoSingleton<EnemyConfigManager>
{
	#region MiniBoss
	[Tooltip("1.0f == 100% health || 2.0f == 200% health")]
	public Range MiniBossHealthBonusPercent;
	[Tooltip("1.0f == 100% attack || 2.0f == 200% attack")]
	public Range MiniBossAttackBonusPercent;
	[Tooltip("1.0f == 100% size || 2.0f == 200% size")]
	public Range MiniBossSizeBonusPercent;

	[Tooltip("1.0f == 100% health || 2.0f == 200% health")]
	public Range MiniBossEliteHealthBonusPercent;
	[Tooltip("1.0f == 100% attack || 2.0f == 200% attack")]
	public Range MiniBossEliteAttackBonusPercent;
	[Tooltip("1.0f == 100% size || 2.0f == 200% size")]
	public Range MiniBossEliteSizeBonusPercent;
	#endregion

	/// <summary>
	/// There is nothing to set up; every value comes from the inspector.
	/// </summary>
	protected override void Init()
	{
	}
}
