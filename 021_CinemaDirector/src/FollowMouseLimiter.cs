/*
 * Keeps a wall plane through this object's position, facing its forward axis, rebuilt in Awake and
 * after each z move, and exposes the floor collider's center height as a minimum Y.
 */
using UnityEngine;

public class FollowMouseLimiter : MonoBehaviour
{
	public BoxCollider m_FloorLimiter;

	public Plane m_LimiterWallPlane;

	public float FloorMinimumY
	{
		get
		{
			return m_FloorLimiter.center.y;
		}
	}

	private void Awake()
	{
		m_LimiterWallPlane = new Plane(base.transform.forward, base.transform.position);
	}

	public void UpdatePosition(float aZPos)
	{
		Vector3 position = base.transform.position;
		position.z = aZPos;
		base.transform.position = position;
		m_LimiterWallPlane = new Plane(base.transform.forward, base.transform.position);
	}
}
