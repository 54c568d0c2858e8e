// Engine stand-in: Transform, the hierarchy node with local values and world values through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World values are recomputed through the parent chain on every read. Unlike Unity, there is
	/// no sibling order access, hasChanged flag or localToWorld matrix.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		protected Transform() { }

		// Hierarchy.
		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays) { SetParentInternal(parent, worldPositionStays, true); }
		internal void SetParentInternal(Transform parent, bool worldPositionStays, bool sync)
		{
			if (parent == m_Parent) return;
			if (parent != null && parent.IsChildOf(this)) { Debug.LogError("Can't parent '" + name + "' under its own child."); return; }
			Vector3 lPos = position, lScale = lossyScale;
			Quaternion lRot = rotation;
			SceneManagement.Scene lScene = root.gameObject.m_Scene;
			Detach();
			m_Parent = parent;
			if (parent != null) parent.m_Children.Add(this);
			else gameObject.m_Scene = lScene;
			if (worldPositionStays)
			{
				position = lPos;
				rotation = lRot;
				localScale = parent == null ? lScale : Divide(lScale, parent.lossyScale);
			}
			if (sync) EngineLoop.Sync(gameObject);
		}
		internal void Detach()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}
		/// Puts another Transform (e.g. a RectTransform) in this one's place, with its values, parent and children.
		internal void ReplaceWith(Transform other)
		{
			other.m_LocalPosition = m_LocalPosition; other.m_LocalRotation = m_LocalRotation; other.m_LocalScale = m_LocalScale;
			other.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
			foreach (Transform lChild in m_Children) lChild.m_Parent = other;
			other.m_Children.AddRange(m_Children);
			m_Children.Clear();
			m_Parent = null;
			m_Destroyed = true;
		}
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
			return false;
		}
		/// A child by name, or by path "a/b/c" below this one (inactive children too).
		public Transform Find(string n)
		{
			Transform lCurrent = this;
			foreach (string lPart in n.Split('/'))
			{
				Transform lNext = null;
				foreach (Transform lChild in lCurrent.m_Children) if (lChild.name == lPart) { lNext = lChild; break; }
				if (lNext == null) return null;
				lCurrent = lNext;
			}
			return lCurrent;
		}
		[System.Obsolete] public Transform FindChild(string n) { return Find(n); }
		public IEnumerator GetEnumerator() { for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i]; }

		// Local and world values.
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales component by component and ignores rotation, whereas Unity derives
		/// lossyScale from the world matrix, so the two differ under a rotated parent.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z); }
		/// <summary>
		/// Builds the point from position, rotation and lossyScale, so no skew can arise; under a
		/// rotated parent with non-uniform scale, Unity's matrix gives a different point.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		// Movement.
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion lRot = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * lRot;
			else rotation = lRot * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			rotation = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion lRot = Quaternion.AngleAxis(angle, axis);
			position = point + lRot * (position - point);
			rotation = lRot * rotation;
		}
		public void LookAt(Transform target) { if (target) LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { if (target) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 lDir = worldPosition - position;
			if (lDir != Vector3.zero) rotation = Quaternion.LookRotation(lDir, worldUp);
		}
	}
}
