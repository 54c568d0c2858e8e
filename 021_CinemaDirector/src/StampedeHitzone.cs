/*
 * Pooled hitbox for the stampede wave. StartCollider stores the data and restarts MoveCollider,
 * which turns on the collider, its sampler and the effect, slides the mover from a fixed start to
 * the data's destination, then turns the collider off. The pool callbacks put the mover back at
 * the start and disable collision.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class StampedeHitzone: UnityBehaviour, IPoolableObject
{
    private const string MOVE_COLLIDER_ID = "MoveCollider";

    public Transform         m_ColliderMover;
    public CollisionSampler  m_CollisionSampler;
    public Collider          m_Collider;
    public GameObject        m_Fx;

    readonly Vector3         DEFAULT_COLLIDER_POSITION = new Vector3(18, 0, 0);

    StampedeData m_Data;

    protected void OnDestroy() 
    {
        base.OnDestroy();
    }

    public void StartCollider(StampedeData a_Data)
    {
        m_Data = a_Data;
        // Stopping first makes a repeated call restart the sweep instead of running two at once.
        StopCoroutine(MOVE_COLLIDER_ID);
        StartCoroutine(MOVE_COLLIDER_ID);
    }

    private IEnumerator MoveCollider()
    {
        IsColliderEnabled(true);

        m_Fx.SetActive(true);

        float time  = 0;
        float ratio = 0;

        while(time < m_Data.m_ColliderMoverDuration)
        {
            time            += Time.deltaTime;
            // The ratio is capped at 1 so the last frame lands exactly on the destination; a
            // duration of 2 and a time of 1 give 0.5, which with the default values puts the mover
            // at (-4.5, 0, 0).
            ratio           = time / m_Data.m_ColliderMoverDuration;

            ratio           = ratio <= 1 ? ratio : 1;

            m_ColliderMover.localPosition = Vector3.Lerp(DEFAULT_COLLIDER_POSITION, m_Data.m_ColliderMoverDestination, ratio);

            yield return 0;
        }

        // Collision ends with the sweep, while the effect object stays active until the hitzone
        // enters the pool.
        IsColliderEnabled(false);            
    }

    public void StopCoroutines()
    {
        StopCoroutine(MOVE_COLLIDER_ID);
    }
    
    public void OnEnterPool()
    {
        m_ColliderMover.localPosition = DEFAULT_COLLIDER_POSITION;
        IsColliderEnabled(false);
        m_Fx.SetActive(false);
    }
    
    public void OnExitPool()
    {     
        m_ColliderMover.localPosition = DEFAULT_COLLIDER_POSITION;   
        IsColliderEnabled(false);
    }

    private void IsColliderEnabled(bool a_IsColliderEnabled)
    {
        m_CollisionSampler.enabled = a_IsColliderEnabled;
        m_Collider.enabled = a_IsColliderEnabled;
    }
}
