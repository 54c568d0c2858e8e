/*
 * Enemy data that adds a rotation speed, defaulting to 360.
 */
using UnityEngine;

public class RotatingEnemyData : EnemyData
{
    public float m_RotationSpeed = 360f;
}
