using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class TractorBeamPower : Power
{
    // Private declaration
    private const string TRAPPED_IN_TRACTOR_BEAM_ID = "TrappedInTractorBeam";
    private TractorBeamData mTypedPowerData = null;

    // We keep track of the enemies here cause we need to know if we cancel the power so we release them correctly
    private List<CharacterController> mEnemyList = null;

    #region Functions
    // Use this function to detect the first used input that will activate the cast.
    public override void Cast()
    {
        // Must run before UnleashPower, which reads the typed data; a null here means the power
        // asset holds data of another type.
        mTypedPowerData = mPowerData.SpecificData as TractorBeamData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /// <summary>
    /// Applies the tractor beam crowd control at maximum priority to every enemy within
    /// m_PowerRange of this object, not of the caster.
    /// </summary>
    public override void UnleashPower()
    {
        base.UnleashPower();

        // Find list of enemies in range
        mEnemyList = CombatEnemyUtil.GetEnemiesInRange(gameObject.transform.position, mTypedPowerData.m_PowerRange);

        CrowdControlledInfo trappedInTractorBeamInfo;
        // For each enemy in range, they receive the TrappedInTractorBeam crowd control
        for (int i = 0; i < mEnemyList.Count; i++)
        {
            // A fresh info per enemy, so no crowd control state is shared between targets.
            trappedInTractorBeamInfo = new CrowdControlledInfo(
                    TRAPPED_IN_TRACTOR_BEAM_ID,
                    typeof(TractorBeamBehavior),
                    ECrowdControlPriority.MAX,
                    mPowerData.PowerColor,
					mTypedPowerData.m_FlatBaseDamage,
                    GetDuration(),
                    mTypedPowerData,
                    mCaster);
			mEnemyList[i].GetCrowdControlled(trappedInTractorBeamInfo);
        }
        // Power is triggered in all enemies
    }

    /// <summary>
    /// Releasing only happens on cancel; on a normal finish the crowd control is left to end after
    /// its own duration.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Enemies are released from the TrappedInTractorBeam crowd control
        if (a_IsPowerCanceled && mEnemyList != null)
        {
            for (int i = 0; i < mEnemyList.Count; i++)
            {
                // Check for pathological cases of destroyed enemies
                if (mEnemyList[i] != null)
                {
                    mEnemyList[i].ReleaseCrowdControl(TRAPPED_IN_TRACTOR_BEAM_ID);
                }
            }

            // Dereference list
            mEnemyList.Clear();
            // Nulled so a second done call skips the release loop.
            mEnemyList = null;
        }
    }
    #endregion
}
