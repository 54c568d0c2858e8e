/*
 * Prune juice variant of the SourStrike trail. Each dropped trail collider also plays a gas sound.
 * A damage-over-time effect is added to enemies entering the trail and ended when they leave.
 */
using UnityEngine;
using BelmeZa;

public class PruneJuiceTrailEffect : SourStrikeTrailEffect
{
    private const string    GAZ_SFX = "PruneJuice_Gaz_SFX";

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(GAZ_SFX, transform, 1.0f, 0.0f);

        base.ColliderDropped(aCollider);
    }

    override
    protected void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // if enemy is DEAD DO NOT re-apply DoT
        DamageOverTimeEffect existingDot = aEnemy.GetComponent<DamageOverTimeEffect>();
        // Skips an enemy that is already dead and carries a DoT whose caster is this trail's
        // object.
        if (existingDot != null && existingDot.Caster == gameObject && aEnemy.IsDead())
            return;
        // The caster is never affected. An enemy gets a new DoT only while it has at most one:
        // with one it receives a second, with two it is skipped.
        if (aEnemy == Data.m_Caster || aEnemy.GetComponents<DamageOverTimeEffect>().Length > 1)
            return;

        DamageOverTimeEffect dotEffect = aEnemy.AddStatusEffect<DamageOverTimeEffect>(Data.m_PowerColor);

        if (null != dotEffect)
        {
            // m_PowerColor is set twice. The later value, Data.m_PowerColor, is the one passed to
            // Init.
            PruneJuiceData typedPowerData = PowerUtil.GetPowerData(EPower.PRUNE_JUICE).SpecificData as PruneJuiceData;
            DamageOverTimeData dotData = new DamageOverTimeData();
            dotData.HitFrequency = Data.m_HitFrequency;
            dotData.m_PowerColor = typedPowerData.GenericData.PowerColor;
            dotData.m_HitData = Data.m_HitDamage;
            dotData.m_PowerColor = Data.m_PowerColor;
            dotData.m_PowerElement = m_StatusElement;
            dotData.m_Caster = m_Caster;

            dotEffect.Init(dotData);
        }
    }

    override
    protected void CharacterLeavedTrail(CharacterController aEnemy)
    {
        // Ends every DoT on the leaving enemy except those it cast on itself, including DoTs from
        // other sources.
        DamageOverTimeEffect[] dotList = aEnemy.GetComponents<DamageOverTimeEffect>();

        for (int i = 0; i < dotList.Length; i++)
        {
			if (dotList[i] != null && dotList[i].Caster != aEnemy.gameObject)
            {
                dotList[i].EndEffect();
            }
        }
    }
}
