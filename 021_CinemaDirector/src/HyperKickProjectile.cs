/*
 * A pooled projectile for the hyper kick. Init records the enemy controller of the struck object,
 * turns to face it, builds a strong hit, and starts a timer that returns the projectile to its
 * pool. Update then moves it forward each frame. Its first trigger contact disables the collider.
 * If the enemy from Init is alive and not immune to the power colour, that enemy is knocked up and
 * put under a knocked-in-air crowd control. When that control finishes, a landing effect plays and
 * the stored hit is applied. OnEnterPool unsubscribes and resets the transform, and OnExitPool
 * re-enables the collider.
 */
using UnityEngine;
using System.Collections;

using BelmeZa;

public class HyperKickProjectile : MonoBehaviour, IPoolableObject {

    private const string KNOCKED_ID = "KNOCKED_ID";

    private EnemyController m_EnemyController;
    private KnightController m_Caster;
    private HyperKickData m_PowerData;

    private HitData m_HitData;
	   
    public void Init(KnightController a_Caster , HyperKickData a_Data, GameObject a_HitableObject)
    {
        // Null when the struck object has no EnemyController. OnTriggerEnter checks for that
        // before acting.
        m_EnemyController = a_HitableObject.GetComponent<EnemyController>();
        m_Caster = a_Caster;
        m_PowerData = a_Data;

        transform.LookAt(a_HitableObject.transform);

        // The hit combines the data's flat damage with AttackPowerPercent. It is only delivered
        // when the enemy lands.
        m_HitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement);

        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPowerModifier;
        m_HitData.PowerColor = m_PowerData.GenericData.PowerColor;
        m_HitData.HitStrength = EHitStrength.STRONG;
        // The projectile lives only m_ProjectileTrailDelay seconds, whether or not it touches
        // anything.
        StartCoroutine(DeactivateProjectile());
    }
    private void Update()
    {
        // Moves toward the point 100 units along the forward vector measured from the
        // projectile, at m_ProjectileSpeed units per second.
        this.transform.position = Vector3.MoveTowards(this.transform.position, this.transform.position + transform.forward * 100, Time.deltaTime * m_PowerData.m_ProjectileSpeed );
    }

    private void OnTriggerEnter(Collider a_Col)
    {
        // Turning the collider off makes only the first contact count. OnExitPool turns it back on
        // for reuse.
        GetComponent<SphereCollider>().enabled = false;

        if (m_EnemyController != null && 
            !m_EnemyController.IsDead() && 
            !m_EnemyController.IsImmuneToColor(m_PowerData.GenericData.PowerColor))
        {
            // The enemy affected is the one stored in Init, not the collider that was touched.
            m_EnemyController.KnockBack(Vector3.up, m_PowerData.m_KnockUpStrength);
            m_EnemyController.GetCrowdControlled(new CrowdControlledInfo(KNOCKED_ID, typeof(KnockedInAirBehavior) , ECrowdControlPriority.KNOCKED_IN_AIR, m_PowerData.GenericData.PowerColor));
            // Damage waits for this event so that it lands after the knock-up ends.
            m_EnemyController.CrowdControlledBehaviorDone += OnBehaviourDone;
        }
    }

    private void OnBehaviourDone(CharacterController aEnemy , string aCcId)
    {
        // The event reports every crowd-control end on this enemy. Only the knocked id set above
        // triggers the landing.
        if(aCcId == KNOCKED_ID)
        {
            m_EnemyController.CrowdControlledBehaviorDone -= OnBehaviourDone;
            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_LandingFX, m_EnemyController.transform.position, Vector3.zero, 2 ,"Power", 2);
            // The unsubscribe comes first, so the landing hit is applied once per knock-up.
            m_EnemyController.ReceiveHit(m_HitData);
        }
    }

    private IEnumerator DeactivateProjectile()
    {       
        yield return new WaitForSeconds( m_PowerData.m_ProjectileTrailDelay);

        // The projectile returns to the pool only if it carries a PlayingFX component.
        PlayingFX fx = this.GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
        }
    }

    public void OnEnterPool()
    {
        // Without this, a recycled projectile would still react when its previous target's crowd
        // control ended.
        m_EnemyController.CrowdControlledBehaviorDone -= OnBehaviourDone;
        this.transform.position = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
        GetComponent<SphereCollider>().enabled = true;

    }
}
