/*
 * A pooled wall pillar that pushes characters and deals with projectiles on contact. Init samples
 * whatever already overlaps the wall: overlapping projectiles are killed, enemies are flung
 * sideways and up at speed 10, and knights at speed 5. After that, OnCollisionStart bounces
 * projectiles away and pushes both enemies and knights at speed 5. The collision handler is
 * attached when the block leaves the pool and detached when it enters the pool or is destroyed.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class WallBlock : MonoBehaviour, IPoolableObject
{
    public CollisionSampler m_CollisionSampler;

    public void Init(float aWallWidth)
    {
        // Three separate samples, one per layer mask, all reporting to the same handler.
        m_CollisionSampler.SampleCollisions(OnInitialSample, LayerMaskConstants.PROJECTILE);
        m_CollisionSampler.SampleCollisions(OnInitialSample, LayerMaskConstants.ENEMY);
        m_CollisionSampler.SampleCollisions(OnInitialSample, LayerMaskConstants.KNIGHT);
    }

    private void OnInitialSample(List<GameObject> aObject)
    {
        for(int i = 0; i < aObject.Count; i++)
        {
            Projectile projectile = aObject[i].GetComponent<Projectile>();
            if(projectile != null)
            {
                projectile.Kill();
            }

            Vector3 wallSide;

            EnemyController enemy = aObject[i].GetComponent<EnemyController>();
            if(enemy != null)
            {
                // The push side follows the character's x position relative to the wall. An enemy
                // at x 3 beside a wall at x 1 gets (1,1,0) times 10, a velocity change of
                // (10,10,0) regardless of its mass.
                if(enemy.transform.position.x > transform.position.x)
                {
                    wallSide = new Vector3(1, 1, 0);
                }
                else
                {
                    wallSide = new Vector3(-1, 1, 0);
                }

                enemy.GetComponent<Rigidbody>().AddForce(wallSide * 10, ForceMode.VelocityChange);
            }

            KnightController knight = aObject[i].GetComponent<KnightController>();
            if(knight != null)
            {
                if(knight.transform.position.x > transform.position.x)
                {
                    wallSide = new Vector3(1, 1, 0);
                }
                else
                {
                    wallSide = new Vector3(-1, 1, 0);
                }

                knight.GetComponent<Rigidbody>().AddForce(wallSide * 5, ForceMode.VelocityChange);
            }
        }
    }

    private void OnCollisionStart(GameObject aObject)
    {
        Vector3 bounceDirection;

        Projectile projectile = aObject.GetComponent<Projectile>();
        if(projectile != null)
        {
            // Direction from the wall centre to the projectile, with y made non-negative so a
            // bounce never sends it downward.
            bounceDirection = (projectile.transform.position - transform.position).normalized;
            bounceDirection.y = Mathf.Abs(bounceDirection.y);
            projectile.Bounce(bounceDirection);
        }

        Vector3 wallSide;
        EnemyController enemy = aObject.GetComponent<EnemyController>();
        if(enemy != null)
        {
            if(enemy.transform.position.x > transform.position.x)
            {
                wallSide = new Vector3(1, 1, 0);
            }
            else
            {
                wallSide = new Vector3(-1, 1, 0);
            }

            enemy.GetComponent<Rigidbody>().AddForce(wallSide * 5, ForceMode.VelocityChange);
        }

        KnightController knight = aObject.GetComponent<KnightController>();
        if(knight != null)
        {
            if(knight.transform.position.x > transform.position.x)
            {
                wallSide = new Vector3(1, 1, 0);
            }
            else
            {
                wallSide = new Vector3(-1, 1, 0);
            }

            knight.GetComponent<Rigidbody>().AddForce(wallSide * 5, ForceMode.VelocityChange);
        }
    }

    #region " IPoolableObject "
    public void OnEnterPool()
    {
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    {
        // Paired with OnEnterPool so each use of the block holds one subscription.
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }
    #endregion

    private void OnDestroy()
    {
            m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }
}
