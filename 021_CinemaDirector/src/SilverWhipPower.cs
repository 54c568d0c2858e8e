/*
 * Whip power that paralyzes each living enemy it strikes for ParalysisDuration seconds and plays
 * hit sounds. Paralyzed enemies go into a list that GetNewTarget excludes, so the weapon moves on
 * to fresh targets. When an enemy's paralysis ends, it is removed from the list and can be chosen
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SilverWhipData : AbstractWeaponData
{
    public float ParalysisDuration = 3f;
}

public class SilverWhipPower : AbstractWeaponPower
{
    private SilverWhipData mTypedPowerData;    
    private List<CharacterController> mAttackedEnemies;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SilverWhipData;        
        base.Cast();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        mAttackedEnemies = new List<CharacterController>();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_SilverWhip");
    }

    protected override void OnWeaponHit(CharacterController aHitTarget)
    {
        base.OnWeaponHit(aHitTarget);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("SilverWhip_AttackHit");
        if (!aHitTarget.IsDead())
        {
            mAttackedEnemies.Add(aHitTarget);
            ParalyzedEffect L_StatusEffect = aHitTarget.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);
            if (L_StatusEffect != null)
            {
                ParalyzedEffectData L_Data = new ParalyzedEffectData();
                L_Data.m_Duration = mTypedPowerData.ParalysisDuration;
                L_Data.m_StatusClass = typeof(ParalyzedEffect);
                L_Data.m_Color = Color.white;
                L_Data.m_CCBehaviorVisual = EFX.STUNNED_FX;
                L_Data.m_PowerColor = mPowerData.PowerColor;
                L_Data.m_PowerElement = mPowerData.m_PowerElement;
                // The callback removes the enemy from the exclusion list when paralysis ends and
                // unregisters itself, so it runs once per effect.
                L_StatusEffect.RegisterEffectDone(OnParalysisEffectDone);
                L_StatusEffect.Init(L_Data);
            }
        }
    }
    
    protected override CharacterController GetNewTarget()
    {
        // Picks the closest enemy within attack range that is not in the paralyzed list.
        return CombatEnemyUtil.GetClosestEnemyInRange(mCaster.transform.position, m_WeaponData.m_AttackRange, mAttackedEnemies);
    }

    private void OnParalysisEffectDone(CharacterController aEnemy, StatusEffect aEffect)
    {
        aEffect.UnregisterEffectDone(OnParalysisEffectDone);
        mAttackedEnemies.Remove(aEnemy);
    }
}
