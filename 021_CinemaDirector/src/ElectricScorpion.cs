/*
 * Fire scorpion variant whose claw strike plays a recoloured impact effect. SetupEnemy caches the
 * data that OnClawsAttackSnap reads, so setup has to run before the first strike.
 */
using UnityEngine;

public class ElectricScorpion : FireScorpion
{
    protected ElectricScorpionData m_Nex17Data;

    public ElectricScorpion() { }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_Nex17Data = GetData() as ElectricScorpionData;
    }

    protected override void OnClawsAttackSnap()
    {
        CollisionSampler collision = (VisualReference as FireScorpionVisualReference).ClawCollisionSampler;
        this.MeleeHit(collision, Damage);
        // Impact effect at the claws from the CombatSpecific pool with a duration of 2, recoloured
        // with the data's hit colours.
        PlayingFX fx = FXManager.Instance.PlayFX(m_Nex17Data.m_AttackImpact, (VisualReference as FireScorpionVisualReference).Claws.transform.position,
            Vector3.zero, aPoolGroupName: "CombatSpecific", aDuration: 2);

        fx.SetFxColor(m_Nex17Data.m_HitFXColors);
    }
}
