/*
 * Stretches a pooled band between its anchor and a moving tip. The tip moves on the horizontal
 * plane, the scale container's X is set to the flat distance, and the rotation container turns
 * toward the tip. OnExitPool must run before any tip call, because it looks up the tip child and
 * records its rest position, which OnEnterPool restores.
 */
using UnityEngine;
using BelmeZa;

public class RubberBandOfMischiefElement : UnityBehaviour, IPoolableObject {
	public FXReference m_FXReference;
	public CollisionSampler m_CollisionSampler;
	public BoxCollider m_BoxCollider;
	public Transform m_RotationContainer;
	public Transform m_ScaleContainer;

	private Transform m_TipTransform;
	private Vector3 m_TipStartingLocalPosition;

	// Public methods
	public void SetTipTransformPosition(Vector3 a_NewPos) {
		// Keeps the tip's own height, so only X and Z follow the given position.
		a_NewPos.y = m_TipTransform.position.y;
		m_TipTransform.position = a_NewPos;
		
		UpdateCollider();
	}

	public void UpdateCollider() {
		Vector3 tipPos = new Vector3(m_TipTransform.position.x, 0.0f, m_TipTransform.position.z);
		Vector3 rotationContainerPos = new Vector3(m_RotationContainer.position.x, 0.0f, m_RotationContainer.position.z);
		float distance = Vector3.Distance(tipPos, rotationContainerPos);

		// For example, a tip 3 units away horizontally gives an X scale of 3.
		m_ScaleContainer.localScale = new Vector3(distance, m_ScaleContainer.localScale.y, 
		                                          m_ScaleContainer.localScale.z);

		m_RotationContainer.LookAt (tipPos);
	}

	public void EnableCollider(bool a_IsEnabled) {
		m_CollisionSampler.enabled = a_IsEnabled;
	}

	#region IPoolableObject implementation

	public void OnEnterPool() {
		m_TipTransform.localPosition = m_TipStartingLocalPosition;
		EnableCollider(false);

	}

	public void OnExitPool() {
		m_TipTransform = m_FXReference.GetSpecificChild(0).transform;
		m_TipStartingLocalPosition = m_TipTransform.localPosition;
		EnableCollider(false);
	}

	#endregion
}
