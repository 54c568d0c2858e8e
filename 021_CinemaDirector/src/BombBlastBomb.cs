/*
 * Runs a bomb that explodes once, on first contact with the ground or an enemy character, and
 * deals direct damage plus a burn to every enemy within the explosion radius. Init must run before
 * any collision or pool call, because it supplies the data, rigidbody and camera shake the rest
 * reads. The pool callbacks reset the hit list, the motion and the collision flag so the object
 * can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class BombBlastBomb : MonoBehaviour, IPoolableObject
{
    const string HIT_SOUND = "Power_BombBlastExplosion";
    BombBlastData m_Data;
    List<CharacterController> m_EnemiesToHit = new List<CharacterController>();
    Rigidbody m_Body;
    /// <summary>
    /// Latches after the first qualifying trigger so each use explodes once; OnExitPool clears it.
    /// </summary>
    bool m_IsColliding;
    CamShake m_BombCamShake;

    void OnTriggerEnter(Collider aCol)
    {
        if (m_IsColliding) return;
        bool lColEnteredIsTeam = ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0;

        // Any enemy-layer collider shakes the camera, but it counts as a hit that explodes the
        // bomb only if it carries a CharacterController.
        if (lColEnteredIsTeam) {
            MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(m_Data.m_CamShakeDuration, m_Data.m_CamShakeIntensity, m_Data.m_CamShakeDamping));
            lColEnteredIsTeam = aCol.gameObject.GetComponent<CharacterController>() != null;
        }
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 || lColEnteredIsTeam)
        {
            m_IsColliding = true;
            Explode();
        }
    }

    void Explode() {
        // Replaces the list with the result of the range query.
        m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_ExplosionRadius, null, (int)LayerMaskConstants.ENEMY);
        ApplyDamageToAllEnemies();
        Camera.main.transform.parent.GetComponent<CombatCamera>().AddCameraShake(m_BombCamShake);
        MonoSingleton<CombatManager>.Instance.AddCameraShake(m_BombCamShake);
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.zero, 3f);
        PlayingFX lFx = GetComponent<PlayingFX>();
        if (lFx != null) {
            lFx.AddToPool();
            lFx = null;
        }
        MonoSingleton<AudioManager>.Instance.PlaySound(HIT_SOUND);
    }

    void ApplyDamageToAllEnemies()
    {
        // A single hit with no hitter is shared by all enemies in range.
        HitData lHit = new HitData(m_Data.m_DirectFlatBaseDamage, null, m_Data.GenericData.m_PowerElement) { AttackPowerPercent = m_Data.m_DirectDamagePercent, PowerColor = m_Data.GenericData.PowerColor };
        for (int el = 0; el < m_EnemiesToHit.Count; el++)
        {
            HitableObject lHitable = m_EnemiesToHit[el].GetComponent<HitableObject>();
            if (lHitable != null)
            {
                lHitable.ReceiveHit(lHit);
                ApllyBurn(lHitable.GetComponent<EnemyController>());
            }
        }
    }

    void ApllyBurn(EnemyController aEnemy)
    {
        // When AddStatusEffect returns null, the burn setup is skipped.
        BurnEffect lStatus = aEnemy.AddStatusEffect<BurnEffect>(m_Data.GenericData.PowerColor, false);
        if (lStatus != null)
        {
            BurnStatusData lData = new BurnStatusData
            {
                HitFrequency = m_Data.m_HitFrequency,
                m_Duration = m_Data.Duration,
                m_StatusClass = typeof(BurnEffect),
                BurnFX = m_Data.m_BurnFX,
                PoolName = "Power",
                m_HitData = new HitData(m_Data.m_TickBurnDotBaseDamage, null, m_Data.GenericData.m_PowerElement) { AttackPowerPercent = m_Data.m_TickBurnDamagePercent, PowerColor = m_Data.GenericData.PowerColor }
            };
            lStatus.Init(lData);
        }
    }

    public void Init(BombBlastData aData)
    {
        m_Data = aData;
        m_Body = GetComponent<Rigidbody>();
        // The explosion shake is fixed here, while the enemy-contact shake in OnTriggerEnter reads
        // its values from the data.
        m_BombCamShake = new CamShake(0.2f, 70, 0.97f);
    }

    public void OnEnterPool()
    {
        m_EnemiesToHit.Clear();
        m_Body.velocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
        // Resetting the latch lets a reused bomb explode again.
        m_IsColliding = false;
    }
}
