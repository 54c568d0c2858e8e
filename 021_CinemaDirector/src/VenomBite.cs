using System.Collections.Generic;
using UnityEngine;
using BelmeZa;


/// <summary>
/// Tuning for a venom bite attack, shared by all the balls it drops.
/// </summary>
[System.Serializable]
public class VenomBiteData
{
	public RData m_VenomBall;
	public VenomBallData m_VenomBallData;

	public int m_VenomBiteWaveCount = 5;
	public int m_VenomBallsPerWave = 5;
	public float m_DelayBetweenAttacks = 1.0f;
	public float m_VenomBiteMaxRange = 15.0f;
}

/// <summary>
/// Drops venom balls around a target one at a time and tracks them until each is pooled.
/// </summary>
public class VenomBite : MonoBehaviour
{
	private HitableObject m_Target;
	private CharacterController m_Caster;

	private VenomBiteData m_VenomBiteData;
	private HitData m_VenomBallExplosionDamage;
	private HitData m_VenomBallPoisonDamage;
	
	private List<VenomBall> m_VenomBalls;
	private Vector3 m_VenomBallHeight;
	private Vector3 m_VenomBallTargetPosition;


	/// <summary>
	/// Sets up the attack.
	/// </summary>
	/// <param name="aTarget">The knight the attack is targetting at.</param>
	/// <param name="aVenomBiteData">The venom ball attack related datas.</param>
	public void Init(HitableObject aTarget, VenomBiteData aVenomBiteData, HitData aVenomBallExplosionDamage, HitData aVenomBallPoisonDamage, CharacterController aCaster)
	{
		m_Target = aTarget;
		m_VenomBiteData = aVenomBiteData;
		m_VenomBallExplosionDamage = aVenomBallExplosionDamage;
		m_VenomBallPoisonDamage = aVenomBallPoisonDamage;
		m_Caster = aCaster;

		// Venom Bite is a groundAttack, the FX falls from the sky.
		m_VenomBalls = new List<VenomBall>();
		m_VenomBallHeight = new Vector3(0.0f, m_VenomBiteData.m_VenomBallData.m_VenomBallHeight, 0.0f);
	}

	/// <summary>
	/// Instantiate the venom balls.
	/// </summary>
	public void ShootVenomBall()
	{
		// If no ground is found near the target, this call drops nothing.
		if (CalculateRandomPositions())
		{
			PlayingFX venomBallFX = MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBiteData.m_VenomBall, m_VenomBallTargetPosition + m_VenomBallHeight, Quaternion.identity.eulerAngles, m_VenomBiteData.m_VenomBallData.m_VenomBallDuration, "CombatSpecific", -1, false, false);
			// Unhooked in RemoveVenomBallFromList so a reused ball does not call back into this
			// attack.
			venomBallFX.OnAddedToPool += RemoveVenomBallFromList;
			VenomBall venomBall = venomBallFX.GetComponent<VenomBall>();
			venomBall.Init(m_VenomBiteData.m_VenomBallData, m_VenomBallExplosionDamage, m_VenomBallPoisonDamage, m_Caster, "CombatSpecific");
			m_VenomBalls.Add(venomBall);
		}
	}

	/// <summary>
	/// Adds a random offset to the target position.
	/// </summary>
	/// <returns>True if the bomb dropzones positions have been calculated. Otherwise false.</returns>
	private bool CalculateRandomPositions()
	{
		// Calculate random position around target.
		const int MAX_TRIES = 5;
		// Up to six tries (0 to 5) before giving up.
		for (int i = 0; i <= MAX_TRIES; i++)
		{
			Vector3 randomStartPos;
			// Flat offset with random length up to the max range, so balls can land anywhere in
			// the disc, even on the target.
			Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-100, 100), 0.0f, UnityEngine.Random.Range(-100, 100));
			randomPos.Normalize();
			randomStartPos = (randomPos * UnityEngine.Random.Range(0f, m_VenomBiteData.m_VenomBiteMaxRange)) + m_Target.transform.position;
			randomStartPos.y = 2.0f;

			Ray ray = new Ray(randomStartPos, Vector3.down);
			RaycastHit hit;

			// LayerMaskConstants.GROUND is a mask of layer 10 only; a miss means no ground under that point.
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
			{
				m_VenomBallTargetPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), hit.point, 0);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Removes a venom ball from the list, when it gets recycled.
	/// </summary>
	/// <param name="aVenomBallFX">The <see cref="PlayingFX"/> associated with the venom ball to remove.</param>
	private void RemoveVenomBallFromList(PlayingFX aVenomBallFX)
	{
		aVenomBallFX.OnAddedToPool -= RemoveVenomBallFromList;
		m_VenomBalls.Remove(aVenomBallFX.GetComponent<VenomBall>());
	}


	public void Kill()
	{
		if (m_VenomBalls != null)
		{
			for (int i = 0; i < m_VenomBalls.Count; ++i)
			{
				// Unhooked before Kill so pooling does not remove items from the list during this
				// loop.
				m_VenomBalls[i].GetComponent<PlayingFX>().OnAddedToPool -= RemoveVenomBallFromList;
				m_VenomBalls[i].Kill();
			}
			m_VenomBalls.Clear();
			m_VenomBalls = null;
		}

		// Removes only this component, not its game object.
		Destroy(this);
	}
}
