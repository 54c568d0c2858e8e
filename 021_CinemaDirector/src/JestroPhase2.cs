/*
 * Holds phase-two tuning and the phase that uses it. The phase registers a life-leech throw and a
 * clone summon with the cooldowns from Phase2Data. The clone action is gated on "CanSpawnClone"
 * with AND combining.
 */
using System;
using UnityEngine;

[System.Serializable]
public class JestroPhase2Data
{
    public float LifeLeechRegenPercentage = 0.03f, LifeLeechCooldown = 3f, LifeLeechProjectileSpeed = 6f;
    public float CloneCooldown = 15f;
    public float CloneProjectileSpeed = 4.5f; public int CloneHitToVanish = 10; public float CloneShootCooldown = 4f; public int CloneCount = 4;
}

public class JestroPhase2 : JestroPhase
{
    #region IPhase interface
    public override void Init(Jestro aRef)
    {
        JestroData lData = aRef.GetData() as JestroData;
        JestroPhase2Data lJestroData = lData.Phase2Data;

        mActions.Add(new JestroActionData(JESTRO_STATE.THROW_LIFE_LEECH, lJestroData.LifeLeechCooldown));
        mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_CLONES, lJestroData.CloneCooldown));

        // The clone action was added last, so it is the one that gets the condition.
        mActions[mActions.Count - 1].ConditionsAreOR = false;
        mActions[mActions.Count - 1].AddCooldownCondition(new ActionCondition(aRef, "CanSpawnClone", true));
        
        // The base Init comes last so the idle hook sees the finished action list.
        base.Init(aRef);
    }

    public override void Destroy()
    {
        base.Destroy();
    }
    #endregion
}
