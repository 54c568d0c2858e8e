/*
 * Drives one unicorn across the screen and reports every enemy-layer object it collides with. Init
 * stores a direction and speed, subscribes to the CollisionSampler and starts CrossScreen by name.
 * The coroutine moves toward a distant point, reverses once after three seconds and loops until
 * OnEnterPool stops it and unsubscribes.
 */
using System;
using System.Collections;

using UnityEngine;

using BelmeZa;

public class UnicornMightHitter : UnityBehaviour, IPoolableObject
{
    private const float MAX_DISTANCE = 1000;
    private const string MOVE_ID = "CrossScreen";
    private const float BACKWARD_ANGLE = 180;
    private const float CROSS_DURATION = 3;

    [HideInInspector]
    public Action<CharacterController> OnEnemyHit;
    public CollisionSampler m_Sampler;

    private Vector3 m_Direction;
    private float m_MoveSpeed;
    
    public void Init(Vector3 aDirection, float aMoveSpeed)
    {
        m_Direction = aDirection;
        m_MoveSpeed = aMoveSpeed;
        m_Sampler.OnCollisionStart += OnRammedInto;

        // Only x is scaled, so Vector3.left becomes (-1000, 0, 0), a target point far along the
        // direction of travel.
        m_Direction.x *= MAX_DISTANCE;
        StartCoroutine(MOVE_ID);
    }

    private void OnRammedInto(GameObject aHitObject)
    {
        // Compares the layer number for equality, unlike the bit-mask test used elsewhere.
        // Listeners receive whatever GetComponent returns.
        if (aHitObject.layer == LayerConstants.ENEMY)
        {
            CharacterController ch = aHitObject.GetComponent<CharacterController>();

            if (OnEnemyHit != null)
                OnEnemyHit(ch);
        }
    }

    private IEnumerator CrossScreen()
    {
        float startTime = Time.time;
        bool changeDir = true;

        while (true)
        {
            if (startTime + CROSS_DURATION < Time.time && changeDir)
            {
                // A negative step makes MoveTowards move away from the target, so the unicorn
                // heads back the other way. changeDir limits this to a single reversal.
                m_MoveSpeed = -m_MoveSpeed;
                changeDir = false;

                // Flips the facing between 0 and 180 degrees so the model turns with its new
                // direction.
                if (transform.localEulerAngles.y == 0)
                    transform.localEulerAngles = new Vector3(0, BACKWARD_ANGLE, 0);
                else
                    transform.localEulerAngles = Vector3.zero;
            }

            transform.position = Vector3.MoveTowards(transform.position, m_Direction.uSetZ(transform.position.z), m_MoveSpeed * Time.deltaTime);
            yield return null;
        }
    }

    #region IPoolableObject Members

    public void OnEnterPool()
    {
        StopCoroutine(MOVE_ID);
        m_Sampler.OnCollisionStart -= OnRammedInto;
    }

    public void OnExitPool()
    {
        
    }

    #endregion
}
