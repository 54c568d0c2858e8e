/*
 * Holds the transforms and renderers of the vehicle's visual prefab: Sparkk spawn, root bones and
 * catapult origins.
 */
using UnityEngine;

public class JestroVehicleVisualReference : EnemyVisualReference
{	
	public Transform m_SparkkAttackSpawn;
	
	public Transform m_JestroRootBone;

	public Transform m_SparkkRootBone;

    public Transform m_LeftCatapultProjectilePointOfOrigin;

    public Transform m_RightCatapultProjectilePointOfOrigin;

    public Renderer[] m_VehicleJestroRenderers;

    protected override void OnDestroy()
    {
        // Nulls each renderer slot in place before the base cleanup runs; the array itself stays
        // assigned.
        for (int i = 0; i < m_VehicleJestroRenderers.Length; i++)
        {
            m_VehicleJestroRenderers[i] = null;
        }
        base.OnDestroy();
    }
}
