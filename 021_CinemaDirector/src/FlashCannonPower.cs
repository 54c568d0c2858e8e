/*
 * Fires a beam that blinds and damages each enemy it first touches. UnleashPower builds one shared
 * HitData, turns the caster toward the closest enemy, spawns the weapon effect on the caster's
 * visual and starts its FlashCannonSequence. That sequence grows the beam collider, and collision
 * starts come back to OnCollisionStart. Each enemy is recorded in m_EnemyList so it is hit only
 * once per cast. ManagePowerDone unsubscribes from the sampler and stops the sequence.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FlashCannon power
/// 
/// -----How to use-----
/// Add the power to the KnightController PowerList
/// </summary>
public class FlashCannonPower : Power
{
    private const string CONFUSED_EFFECT_ID = "Confused";
    private const float FORWARD_DISTANCE = 10.0f;

    private FlashCannonData mTypedPowerData;
    private PlayingFX m_WeaponFx;
    private FlashCannonSequence m_FlashCannonSequence;
    /// <summary>
    /// Enemies already hit during this cast.
    /// </summary>
    private List<CharacterController> m_EnemyList;
    private HitData m_HitData;

    public FlashCannonPower()
    {
    }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as FlashCannonData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() 
    {   
        base.UnleashPower();

        // A fresh list per unleash lets the same enemies be hit again on the next cast.
        m_EnemyList = new List<CharacterController>();
        m_HitData = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = mTypedPowerData.m_RatioDamage;

        CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if (enemy != null)
        {
            // Turning before CreateWeaponFx makes the beam use the new facing.
            mCaster.transform.LookAt(enemy.transform, Vector3.up);
        }

        CreateWeaponFx();
        GetFlashCannonSequence();
    }


    private void CreateWeaponFx()
    {
        m_WeaponFx = PlayPowerFX(mTypedPowerData.m_WeaponFx, mCaster.transform.position, mCaster.transform.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, -1, false);
        m_WeaponFx.SetParent(mCaster.VisualTransform);
        m_WeaponFx.transform.localPosition = mTypedPowerData.m_WeaponFxLocalPosition;
        // Aims the offset effect at a point FORWARD_DISTANCE ahead of the caster's position, along
        // its facing.
        m_WeaponFx.transform.LookAt(mCaster.transform.position + mCaster.transform.forward * FORWARD_DISTANCE);
    }

    private void GetFlashCannonSequence()
    {
        // The sequence component lives on the weapon effect prefab, and Init starts its charge and
        // beam coroutines.
        m_FlashCannonSequence = m_WeaponFx.GetComponent<FlashCannonSequence>();
        m_FlashCannonSequence.Init(mTypedPowerData, GetDuration());

        m_FlashCannonSequence.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    private void OnCollisionStart(GameObject a_Enemy)
    {
        CharacterController characterController = a_Enemy.GetComponent<CharacterController>();
        if(characterController == null)
        {
            return;
        }

        // Hits only enemies not yet hit, targetable and alive.
        if (!m_EnemyList.Contains(characterController) && characterController.IsTargetable() && !characterController.IsDead())
        {
            // Already confused enemies are skipped and not recorded, so a later collision start
            // can still hit them.
            if(characterController.IsCrowdControlled(CONFUSED_EFFECT_ID))
            {
                return;
            }

            // Blind goes on before the hit lands.
            AddBlindEffect(characterController);

            m_EnemyList.Add(characterController);
            AddHit(characterController);
        }
    }

    private void AddHit(CharacterController a_CharacterController)
    {
        a_CharacterController.ReceiveHit(m_HitData);
    }

    private void AddBlindEffect(CharacterController a_CharacterController)
    {
        // The blind duration is scaled by the power color, and the blind icon is passed with it.
        object[] effectArgs = new object[] {
            PowerUtil.GetDuration(mTypedPowerData.m_BlindDuration, mPowerData.PowerColor),
            EFX.BLIND_ICON
        };

        // Blind is a ConfusedBehaviour under the Confused id, the same id checked in
        // OnCollisionStart.
        CrowdControlledInfo ccInfo = new CrowdControlledInfo(CONFUSED_EFFECT_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, mPowerData.PowerColor, effectArgs);

        a_CharacterController.GetCrowdControlled(ccInfo);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_FlashCannonSequence != null)
        {
            m_FlashCannonSequence.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_FlashCannonSequence.StopAllCoroutines();
            // Clearing the reference keeps a second call from unsubscribing again.
            m_FlashCannonSequence = null;
        }
    }
}
