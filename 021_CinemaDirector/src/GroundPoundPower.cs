/*
 * Casts the ground pound and ends it once every stunned enemy is dead. UnleashPower subscribes
 * OnHitEnemy, spawns the explosion FX under the caster's shield or weapon bone, and hands the hit
 * data to its GroundPoundExplosion. Each hit that leaves an enemy dead removes that enemy from the
 * explosion's stunned list, and emptying the list forces the power done. ManagePowerDone
 * unsubscribes and releases any Stun crowd control still on living enemies.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class GroundPoundPower : Power
{
    private const string POWER_ACTIVATION_SOUND_NAME = "Power_GroundPound";
    private GroundPoundData mTypedPowerData;
    private GroundPoundExplosion m_Explosion;
    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as GroundPoundData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();
        mCaster.OnHitEnemy += OnHitEnemy;
        // AaronCharacterController casters pound from the shield bone; all other casters pound
        // from the weapon bone.
        Vector3 bonePos = mCaster is AaronCharacterController  ? mCaster.GetShieldBone().position : mCaster.GetWeaponBone().position;
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_ACTIVATION_SOUND_NAME, mCaster.transform, 1.0f, 0f);
        // The height is set to 0 so the explosion sits on the ground directly under the bone.
        PlayingFX powerFX = PlayPowerFX(mTypedPowerData.m_GroundPoundExplosion, new Vector3(bonePos.x, 0, bonePos.z), Vector3.forward, 4.0f, 2.0f, false);
        HitData hitData = new HitData(mTypedPowerData.m_ExplosionFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        hitData.PowerColor = mPowerData.PowerColor;
        hitData.AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent;
        m_Explosion = powerFX.GetComponent<GroundPoundExplosion>();
        m_Explosion.Explode(hitData, mTypedPowerData.m_ReceiveHitRData);
    }

    void OnHitEnemy(GameObject aEnemy, HitData aDamage)
    {
        EnemyController enemy = aEnemy.GetComponent<EnemyController>();
        // UpdateStunedList returns -1 for an enemy that is not in the list and the remaining count
        // otherwise. The power therefore ends only when the dead enemy was the last stunned one.
        if(enemy.IsDead() && m_Explosion.UpdateStunedList(enemy) == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if(mCaster != null)
        {
            // Unsubscribing here stops later hits from reaching a finished power.
            mCaster.OnHitEnemy -= OnHitEnemy;
        }
        List<CharacterController> aliveEnemies = CombatEnemyUtil.GetAliveEnemyList();
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            CharacterController enemy = aliveEnemies[i];
            if (enemy != null && enemy.IsCrowdControlled("Stun"))
            {
                enemy.ReleaseCrowdControl("Stun");
            }
        }
        aliveEnemies.Clear();
    }
}
