/*
 * A pooled projectile is launched on a ballistic path toward a target point, with its collider
 * switched off for its first second. When it hits the ground or knight layer, it damages any
 * knight found under the hit object and plays an explosion. It also spawns enemies through its
 * RandomEnemySpawner and returns itself to the pool through its PlayingFX component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CatapultProjectile : MonoBehaviour, IPoolableObject
{
    private int m_Damage;
    private CharacterController m_Caster;

    public virtual void OnEnterPool()
    {
        // Stopped by name to match the by-name start in Init, since Unity stops a named coroutine
        // only when it was started by name.
        StopCoroutine("WaitAndActivateCollider");
    }

    public virtual void OnExitPool()
    {
        // The collider is switched off on every exit from the pool, so it stays off until the
        // one-second delay in WaitAndActivateCollider.
        GetComponent<Collider>().enabled = false;
    }

    IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(1.0f);
        GetComponent<Collider>().enabled = true;
    }

    public void Init(Vector3 aTarget, int aDamage, CharacterController aCaster)
    {
        m_Damage = aDamage;
        m_Caster = aCaster;
        TrajectoryPrediction tTrajectory = GetComponent<TrajectoryPrediction>();
        // The velocity is computed from the current position, so the object must already be placed
        // at its launch point before Init is called.
        GetComponent<Rigidbody>().velocity = tTrajectory.BallisticVel(aTarget, this.transform.position, 8f);
        tTrajectory.Init(string.Empty, true);
        StartCoroutine("WaitAndActivateCollider");
    }

    void OnCollisionEnter(Collision collision)
    {
        // Ignores collisions reported while the object is inactive.
        if (!gameObject.activeInHierarchy)
            return;

        if (collision.gameObject.layer == LayerConstants.GROUND || collision.gameObject.layer == LayerConstants.KNIGHT)
        {
            if (collision.gameObject.GetComponentInChildren<KnightController>())
            {
                collision.gameObject.GetComponentInChildren<KnightController>().ReceiveHit(new HitData(m_Damage, m_Caster));
            }

            AudioManager.Instance.PlaySound("BeastMasterVehicle_Explode_SFX", 1);
            FXManager.Instance.PlayFX(EFX.DYNAMITE_EXPLOSION, transform.position, Vector3.zero, 3, "CombatSpecific");
            // Enemies spawn on every ground or knight hit, which requires a RandomEnemySpawner on
            // this object.
            GetComponent<RandomEnemySpawner>().SpawnEnemies();

            // return projectile tp pool
            PlayingFX tFX = GetComponent<PlayingFX>();
            if(tFX != null)
            {
                tFX.AddToPool();
                tFX = null;
            }
        }
    }
}
