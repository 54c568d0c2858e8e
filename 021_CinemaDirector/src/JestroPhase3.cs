/*
 * Holds phase-three tuning and the phase that uses it. The phase registers a life-leech throw, a
 * slow-zone cast and a clone summon, with cooldowns from Phase3Data. As in phase two, only the
 * clone summon is gated on "CanSpawnClone". The slow-zone spawner also receives this data block.
 */
using BelmeZa;
using System;
using UnityEngine;

[System.Serializable]
public class JestroPhase3Data
{
    public float LifeLeechRegenPercentage = 0.03f, LifeLeechCooldown = 3f, LifeLeechProjectileSpeed = 6f;
    public float VortexCooldown = 10f; public float VortexDuration = 5f, VortexSpeedMultiplier = -0.3f, VortexDamageFrequency = 2f;
    public float CloneCooldown = 15f;
    public float CloneProjectileSpeed = 4.5f; public int CloneHitToVanish = 10; public float CloneShootCooldown = 4f; public int CloneCount = 4;
}

public class JestroPhase3 : JestroPhase
{
    private JestroPhase3Data mJestroData;

    #region IPhase interface
    public override void Init(Jestro aRef)
    {
        JestroData lData = aRef.GetData() as JestroData;
        mJestroData = lData.Phase3Data;

        mActions.Add(new JestroActionData(JESTRO_STATE.THROW_LIFE_LEECH, mJestroData.LifeLeechCooldown));
        mActions.Add(new JestroActionData(JESTRO_STATE.CAST_SLOW_ZONE, mJestroData.VortexCooldown));
        mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_CLONES, mJestroData.CloneCooldown));

        // The clone summon is the last action added, so the condition attaches to it and not to
        // the slow zone.
        mActions[mActions.Count - 1].ConditionsAreOR = false;
        mActions[mActions.Count - 1].AddCooldownCondition(new ActionCondition(aRef, "CanSpawnClone", true));

        base.Init(aRef);
    }

    public override void Destroy()
    {
        base.Destroy();
    }
    #endregion
}
