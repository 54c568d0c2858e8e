/*
 * Plain data holder: a time and ID with a world position and orientation.
 */
using UnityEngine;

public class NexShields {
	public float m_Time;
	public uint m_ID;
	public Vector3 m_Position;
	public Vector3 m_Orientation;
}
