/*
 * Exposes Lavaria's bones, weapons and head transforms, assigned in the inspector, as anchor
 * points for attack effects, extending the shared enemy visual reference.
 */
using UnityEngine;

public class LavariaVisualReference : EnemyVisualReference
{
	/* ATTRIBUTES ****************************/
	[Header("Attacks")]
	[SerializeField]
	public Transform m_FireBreathBoneFrontRight;
	[SerializeField]
	public Transform m_FireBreathBoneFrontLeft;
	[SerializeField]
	public Transform m_FireBreathBoneFront;
	[SerializeField]
	public Transform m_FireWheelBackRight;
	[SerializeField]
	public Transform m_FireWheelBackLeft;
	[SerializeField]
	public Transform m_FireWheelFront;
	[SerializeField]
	public Transform m_RightWeapon;
	[SerializeField]
	public Transform m_LeftWeapon;
	[SerializeField]
	public Transform m_Head;
}
