using UnityEngine;

/// <summary>
/// The beast master's vehicle: the bone its breath and beam attach to and where the catapult
/// shoots from.
/// </summary>
public class BeastMasterVehicleVisualReference : EnemyVisualReference
{
    public Transform m_VehicleBone;
    public Transform m_ProjectileInitialPos;
}
