/*
 * A tutorial step that, when it begins, records a chosen power as just unlocked (skipped for NONE)
 * and then completes at once.
 */
using UnityEngine;

public class SetUnlockedPowerTutorialStep : AbstractTutorialStep
{
	public EPower PowerToDisplayOnlocked;

	public override void Begin( bool aReset = false )
	{
		base.Begin( aReset );

		if ( PowerToDisplayOnlocked != EPower.NONE )
		{
			PowerSelectorManager.PowerUnlocked = PowerToDisplayOnlocked;
		}

		Complete();
	}

	protected override void OnDialogCompleted() {}
}
