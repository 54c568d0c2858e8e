using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Power projectile part that moves along its forward axis at m_Speed until its trigger meets a
/// collider; an enemy met there receives the hit set by Init and SetDamage.
/// </summary>
public class MoveObjUntilCollision : MonoBehaviour
{
	public float m_Speed = 10f;

	private HitData m_HitData;
	private bool m_IsMoving;

	public void Init(EPowerColor aPowerColor, List<EElement> aElements, EPower aMerlokPowerWeakness)
	{
		m_HitData = new HitData(0, null, aElements)
		{
			PowerColor = aPowerColor,
			MerlokPowerWeakness = aMerlokPowerWeakness,
			FxPoolName = "Power"
		};
		m_IsMoving = true;
	}

	public void SetDamage(int aFlatDamage, float aAttackPowerPercent)
	{
		m_HitData.ResetHitData(aFlatDamage);
		m_HitData.AttackPowerPercent = aAttackPowerPercent;
	}

	private void Update()
	{
		if (m_IsMoving)
		{
			transform.position += transform.forward * m_Speed * Time.deltaTime;
		}
	}

	private void OnTriggerEnter(Collider aOther)
	{
		if (!m_IsMoving)
		{
			return;
		}
		m_IsMoving = false;

		CharacterController character = aOther.GetComponentInParent<CharacterController>();
		if (character != null && !character.IsKnight())
		{
			character.ReceiveHit(m_HitData);
		}
	}
}
