/*
 * Drives one alien effect attached to a single enemy. The alien hovers over the enemy and swings
 * toward and away from a point above it until the enemy stops being targetable, then plays its
 * appear part in place and returns to the pool. Init must run first to cache the three FXReference
 * children and their starting local positions. ResetPositions restores those positions when the
 * effect is pooled.
 */
using System.Collections;
using UnityEngine;

public class CosmicInvasionAlien : MonoBehaviour
{
	private CharacterController m_AttachedEnemy;

	private CosmicInvasionData m_Data;

	private PlayingFX m_AlienInvasionFX;

	private GameObject m_Bullet;

	private Transform m_AppearTransform;

	private Transform m_AlienTransforme;

	private Coroutine m_MoveCoroutine;

	private Vector3 m_AppearInitPosition;

	private Vector3 m_AlienInitPosition;

	public void Init(CharacterController aEnemy, CosmicInvasionData aData, float aIntroDuration)
	{
		m_AttachedEnemy = aEnemy;
		m_Data = aData;
		m_Bullet = GetComponent<FXReference>().GetSpecificChild(0);
		m_AppearTransform = GetComponent<FXReference>().GetSpecificChild(1).transform;
		m_AlienTransforme = GetComponent<FXReference>().GetSpecificChild(2).transform;
		m_AlienInvasionFX = GetComponent<PlayingFX>();
		m_AppearInitPosition = m_AppearTransform.localPosition;
		m_AlienInitPosition = m_AlienTransforme.localPosition;
		m_AlienInvasionFX.SetFollowParent(aEnemy.VisualReference.OverheadTransform, Vector3.zero);
		m_MoveCoroutine = StartCoroutine("MoveTowards", aIntroDuration);
	}

	private IEnumerator MoveTowards(float aSeconds)
	{
		float dir = m_Data.m_MoveSpeed;
		yield return new WaitForSeconds(aSeconds);
		float timer = Time.time;
		m_Bullet.SetActive(value: true);
		while (m_AttachedEnemy.IsTargetable())
		{
			if (Time.time > timer + m_Data.m_ChangeDirTimer)
			{
				// Flipping the sign makes Vector3.MoveTowards step away from the target. With
				// speed 2 and a 0.5 second timer, the parts approach at 2 units per second for
				// half a second, then back off for half a second.
				dir = 0f - dir;
				timer = Time.time;
			}
			m_AppearTransform.position = Vector3.MoveTowards(m_AppearTransform.position, m_AttachedEnemy.Position + Vector3.up * 10f, Time.deltaTime * dir);
			m_AlienTransforme.position = Vector3.MoveTowards(m_AlienTransforme.position, m_AttachedEnemy.Position + Vector3.up * 10f, Time.deltaTime * dir);
			yield return null;
		}
		m_AppearTransform.gameObject.SetActive(value: false);
		m_AppearTransform.gameObject.SetActive(value: true);
		// Detaching stops the effect from following the enemy, so it stays where the enemy was.
		m_AlienInvasionFX.SetParent(null);
		yield return new WaitForSeconds(m_Data.m_AppearDuration);
		m_AlienInvasionFX.AddToPool();
		StopCoroutine(m_MoveCoroutine);
	}

	public void ResetPositions()
	{
		m_Bullet.SetActive(value: false);
		m_AppearTransform.localPosition = m_AppearInitPosition;
		m_AlienTransforme.localPosition = m_AlienInitPosition;
	}
}
