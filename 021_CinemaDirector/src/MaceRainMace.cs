/*
 * A pooled falling mace that damages and stuns every enemy near its point of impact. Init stores
 * the data and the caster and flips the mace upside down. A trigger with the ground layer, or with
 * an enemy-layer object that has a CharacterController, hits every enemy within m_HitZoneRadius
 * with one shared HitData, stuns each, shakes the camera, plays the impact FX and sound, and sends
 * the mace back to the pool. OnEnterPool zeroes the rotation and the rigidbody motion, so a reused
 * mace starts at rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaceRainMace : MonoBehaviour, BelmeZa.IPoolableObject
{
    private MaceRainData m_PowerData;
    private CharacterController m_Caster;
        
    public void Init(MaceRainData aPowerData, CharacterController aCaster)
    {
        m_PowerData = aPowerData;
        m_Caster = aCaster;

        // 180 degrees on X turns the mace upside down.
        transform.eulerAngles = new Vector3(180.0f, 0.0f, 0.0f);
    }

    public virtual void OnEnterPool()
    {
        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    public virtual void OnExitPool()
    {

    }

    private void OnTriggerEnter(Collider aCol)
    {
        // The same mask selects enemies in GetEnemiesInRange.
        bool isEnemy = ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0;

        if (isEnemy)
        {
            // An enemy-layer collider counts only if its object has a CharacterController.
            isEnemy = aCol.gameObject.GetComponent<CharacterController>() != null;
        }

        // The ground layer also triggers impact, as does an enemy with a CharacterController.
        bool shouldExplode = ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 || isEnemy;

        if (shouldExplode)
        {
            List<CharacterController> targets = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_PowerData.m_HitZoneRadius, null, (int)LayerMaskConstants.ENEMY);

            EPowerColor selectedPowerColor = m_PowerData.GenericData.PowerColor;
            var powerElements = m_PowerData.GenericData.m_PowerElement;
            // All targets receive the same HitData: the flat base damage together with
            // m_AttackPowerPercent, in the power's color and elements.
            HitData hitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, powerElements)
            {
                AttackPowerPercent = m_PowerData.m_AttackPowerPercent,
                PowerColor = selectedPowerColor
            };
            for (int cpt = 0; cpt < targets.Count; cpt++)
            {
                CharacterController target = targets[cpt];
                if (target != null)
                {                    
                    target.ReceiveHit(hitData);

                    // After the hit, each target is stunned for m_StunDuration seconds in the
                    // power's color.
                    targets[cpt].GetComponent<EnemyController>().GoStun(m_PowerData.m_StunDuration, selectedPowerColor);
                }
            }

            BelmeZa.MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(0.25f, 60.0f, 0.75f));

            BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_impactFX, transform.position, Vector3.zero, 2.0f, "Power");

            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("MaceRainHit_SFX");

            PlayingFX fx = GetComponent<PlayingFX>();
            if (fx != null)
            {
                // Returning the mace through its PlayingFX puts it back in the pool, which runs
                // OnEnterPool.
                fx.AddToPool();
                fx = null;
            }
        }
    }
}
