/*
 * Drives a blade that travels along its local right axis, turns back after m_TurnBackDistance and
 * returns to its pool after twice that distance. A blade and its linked blades damage at most one
 * knight between them.
 */
using UnityEngine;

public class GeneralMagmarRockRipperBlade : MonoBehaviour
{

	public float m_Speed;
	public Rigidbody m_Rigidbody;
	public GeneralMagmarRockRipperBlade[] m_LinkedBlade;

	private bool m_HasHitKnight;
	public bool HasHitKnight
	{
		get{ return m_HasHitKnight; }
	}

	private CharacterController m_Owner;
	private int m_Damage;
	private float m_DistTraveled;
	public float m_TurnBackDistance = 10f;

	/// <summary>
	/// Holds 1 on the way out and -1 on the way back.
	/// </summary>
	private float m_Dir = 1f;

	/// <summary>
	/// Clears the distance, direction and hit flag, so a reused blade starts a fresh run.
	/// </summary>
	public void Launch (CharacterController aOwner, int aDamage, float aSpeed, float aTurnBackDistance)
	{
		m_Owner = aOwner;
		m_Damage = aDamage;
		m_Speed = aSpeed;
		m_TurnBackDistance = aTurnBackDistance;

		m_Dir = 1f;

		m_DistTraveled = 0;
		m_HasHitKnight = false;
	}

	void Update ()
	{
		// Distance grows in both directions. With speed 5 and turn-back 10, the blade reverses
		// after about 2 s and is pooled after about 4 s.
		float step = m_Speed * Time.deltaTime;
		m_DistTraveled += step;

		// Velocity is set again every frame, so outside forces do not change the path.
		m_Rigidbody.velocity = transform.right * m_Speed * m_Dir;

		if(m_Dir > 0 && m_DistTraveled > m_TurnBackDistance)
		{
			m_Dir *= -1;
		}

		if(m_DistTraveled > m_TurnBackDistance*2f)
		{
			GetComponent<PlayingFX>().AddToPool();
		}
	}

	void OnTriggerEnter (Collider aCol)
	{
		if(m_HasHitKnight) return;

		// If any linked blade has already hit a knight, this one deals no damage.
		for(int i = 0; i < m_LinkedBlade.Length; i++)
		{
			GeneralMagmarRockRipperBlade blade = m_LinkedBlade[i];
			if(blade.HasHitKnight)
				return;

		}

		KnightController kCon = aCol.GetComponent<KnightController>();
		if(kCon == null)
		{ 
			return;
		}
		else
		{
			kCon.ReceiveHit (new HitData (m_Damage, m_Owner, null));
			
			m_HasHitKnight = true;
		}
	}
}
