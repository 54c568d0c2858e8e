/*
 * Moves a hit-word FX toward a random point near the enemy's hit FX anchor, up to 1 unit sideways
 * and up to 1 unit higher, at m_FXSpeed units per second along a direction fixed at start.
 */
using UnityEngine;

using BelmeZa;
using System.Collections;

public class SuperHeroBodyslamBam : MonoBehaviour {
	private EnemyController m_Enemy;

	private SuperHeroBodyslamData m_Data;

	public void Init(EnemyController aEnemy, SuperHeroBodyslamData aData) {
		m_Enemy = aEnemy;
		m_Data = aData;

		StartCoroutine(Movement());
	}

	private IEnumerator Movement() {
		Vector3 FXStart = m_Enemy.VisualReference.HitFXParent.position;
		Vector3 FXending = new Vector3(FXStart.x + Random.Range(-1f, 1f), FXStart.y + Random.Range(0f, 1f), FXStart.z);
		Vector3 FXMove = (FXending - FXStart).normalized;

		while(Vector3.Distance(transform.position, FXending) > 0) {
			transform.Translate(FXMove * (Time.deltaTime * m_Data.m_FXSpeed));
			yield return null;
		}
	}
}
