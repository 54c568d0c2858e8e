using UnityEngine;
using BelmeZa;

[System.Serializable]
public class TossAttackWeaponData
{
    /// <summary>
    /// Unity Inspector does not serialize structs.
    /// /!\ DO NOT defines values for this variable (no used in Inspector).
    /// </summary>
    [HideInInspector]
    public HitData m_HitData;

    /// <summary>
    /// Degrees per second around the local forward axis, and units per second of travel.
    /// </summary>
    public float m_RotationSpeed = 50.0f;
    public float m_MovementSpeed = 0.5f;
    /// <summary>
    /// Distance added past the target before the weapon turns back.
    /// </summary>
    public float m_PathBonusDistance = 5.0f;
    public float m_KnockBackForce = 45.0f;

    public TossAttackWeaponData()
    {
    }
}
