/*
 * An effect zone that both damages and slows characters inside, using a damage-over-time status
 * credited to the controlled knight and a move-speed status.
 */
using UnityEngine;

public class JestroSlowZone : EffectZone
{
    public void Init(JestroPhase3Data aData, int aVortexDamage)
    {
        DamageOverTimeData lDmgData = new DamageOverTimeData();
        lDmgData.HitFrequency = aData.VortexDamageFrequency;
        lDmgData.m_StatusClass = typeof(DamageOverTimeEffect);
        HitData lHitData = new HitData(aVortexDamage, CombatManager.Instance.GetControlledKnight(), null);

        lHitData.HitSoundName = "Hit_VortexOfDarkness";    

        lDmgData.m_HitData = lHitData;

        // Each AddStatus reaches characters already inside immediately.
        this.AddStatus(lDmgData);

        ChangeMoveSpeedEffectData lSlowStatus = new ChangeMoveSpeedEffectData();
        lSlowStatus.SpeedMultiplier = aData.VortexSpeedMultiplier;
        lSlowStatus.m_StatusClass = typeof(ChangeMoveSpeedEffect);

        this.AddStatus(lSlowStatus);
    }
}
