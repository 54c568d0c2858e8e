using UnityEngine;
using BelmeZa;

/// <summary>
/// Spins the transform by m_Speed degrees per second on each axis.
/// </summary>
public class AutoRotate : UnityBehaviour
{
	public	Vector3 m_Speed = Vector3.zero;
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(m_Speed*Time.deltaTime);
	}	
}
