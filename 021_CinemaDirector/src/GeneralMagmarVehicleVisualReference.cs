/*
 * Scene anchors and the wall collision sampler used by the vehicle's attack components.
 */
using UnityEngine;

public class GeneralMagmarVehicleVisualReference : EnemyVisualReference
{
	public CollisionSampler m_WallsCollisionSampler;

	public Transform m_PhaseChangeTransform;
	public Transform m_VortexPosition;
	public Transform m_FirebreathPosition;

	public Transform m_FireLineLeft;
	public Transform m_FireLineRight;
	
	public Transform m_CatapultLeft;
	public Transform m_CatapultRight;

	public Transform m_Head;
	
	/// <summary>
	/// The drive-by attack indexes these arrays randomly, up to index 2, or index 1 in dragon mode.
	/// </summary>
	public Transform[] m_WheelSpikeLeft;
	public Transform[] m_WheelSpikeRight;
}
