/*
 * Inspector settings for an editor gizmo: shape, wire or solid, alpha, colour and size.
 */
using UnityEngine;

public class EditorGuizmo : MonoBehaviour {


	public enum EEditorGizmoType
	{
		Sphere,
		Cube,
		Cone
	}

	public EEditorGizmoType m_GizmoType;
	public bool m_WireGizmo = false;
	public float m_GizmoAlpha = 0.95f;
	public Color m_GizmoColor;
	public float m_Size = 2.0f;
}
