/*
 * Flies one bee effect toward an enemy and reports its arrival. Init stores the power data, the
 * target, the volley's shared bee list, an angle step and a height offset, then starts
 * MoveToEnemy. Each frame MoveToEnemy moves the bee along a slerp from its start point toward a
 * point above the enemy and adds a sideways wave. It stops once the bee is within 1 unit of the
 * point 1 unit above the enemy, then invokes OnReachedTarget with the target and the bee list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HoneyBeeProjectile : MonoBehaviour
{
    public GameObject m_LeftTrail;
    public GameObject m_RightTrail;

    public System.Action<CharacterController, List<HoneyBeeProjectile>> OnReachedTarget;

    private HoneyBeesData m_PowerData;
    private CharacterController m_Enemy;
    private List<HoneyBeeProjectile> m_Bees;
    private float m_Angle;
    private float m_UpOffset;

    public void Init(HoneyBeesData aPowerData, CharacterController aEnemy, List<HoneyBeeProjectile> aBees, float aAngle, float aOffset)
    {
        m_PowerData = aPowerData;
        m_Enemy = aEnemy;
        m_Bees = aBees;
        m_Angle = aAngle;
        m_UpOffset = aOffset;
        StartCoroutine(MoveToEnemy());
    }

    private IEnumerator MoveToEnemy()
    {
        float _AngleZ = 0;
        float _CurrentTime = 0.0f;
        Vector3 _NewPos = Vector3.zero;
        Vector3 _StartingPos = transform.position;

        while (!ReachToEnemy(m_Enemy))
        {
            _CurrentTime += Time.deltaTime;
            _AngleZ += m_Angle;
            // The slerp fraction is elapsed time over m_FlyDuration, so 0.4 s of 0.8 gives 0.5.
            // Slerp clamps it at 1, so later frames keep the bee on the aim point until the
            // distance check passes.
            _NewPos = Vector3.Slerp(_StartingPos, (m_Enemy.transform.position + m_Enemy.transform.up * m_UpOffset), _CurrentTime / m_PowerData.m_FlyDuration);
            // The z offset is the sine of an angle that grows by m_Angle each frame, so it stays
            // within ±1 and its speed depends on frame rate. An angle step of 0 gives no wave.
            _NewPos.z += Mathf.Sin(Mathf.Deg2Rad * _AngleZ);
            transform.position = _NewPos;

            yield return null;
        }

        if (OnReachedTarget != null)
        {
            OnReachedTarget(m_Enemy, m_Bees);
        }
    }

    private bool ReachToEnemy(CharacterController aEnemy)
    {
        // Arrival uses a fixed point 1 unit above the enemy and a 1-unit radius, independent of
        // m_UpOffset.
        return Vector3.Distance(transform.position, aEnemy.transform.position + m_Enemy.transform.up * 1.0f) < 1.0f;
    }
}
