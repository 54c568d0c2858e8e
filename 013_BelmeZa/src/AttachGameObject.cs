/*
 * Makes a Unity Transform follow an attach point instead of adding vertices to the mesh. Draw
 * breaks the parent matrix into a z rotation, a signed x and y scale, and a translation. It then
 * writes these to the transform's local position, rotation and scale. Calls that attach, detach or
 * color children log an error or do nothing.
 */
using BelmeZa.Logging;
using UnityEngine;

namespace BelmeZa {
	public class AttachGameObject : AbstractMultiSpriteAttachable
	{
		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AttachGameObject).ToString());

		private Transform m_Transform;
		private float m_ZOffset;
		private Vector3 m_BaseScale;
		
		private Vector3 _tempPosition = Vector3.zero;
		private Quaternion _tempRotation = Quaternion.identity;
		private Vector3 _tempScale = Vector3.one;

		private Vector2 _tempVec01 = Vector2.zero;
		private Vector2 _tempVec34 = Vector2.zero;

		private bool m_IsDirty;

		/// <summary>
		/// When multi-sprite resolution is on and both reference heights are nonzero and differ,
		/// the transform and z offset are scaled by now/exported. For example, 720 to 1080 gives
		/// 1.5, so the default z offset of 0.5 becomes 0.75.
		/// </summary>
		public AttachGameObject(Transform aTransform, float aZOffset = 0.5f) 
		{
			m_Transform = aTransform;
			m_ZOffset = aZOffset;
			if (MultiSprite.UseMultiSpriteResolution()) {
					float exportedResolution = ResolutionManager.MainResolutionReference.m_ReferenceHeight;
					float nowResolution = ResolutionManager.BestResolution.m_ReferenceHeight;
					if (exportedResolution != nowResolution && exportedResolution != 0 && nowResolution != 0) {
					float scale = nowResolution / exportedResolution;
					m_Transform.localScale = new Vector3(m_Transform.localScale.x * scale, m_Transform.localScale.y * scale, m_Transform.localScale.z * scale);
					m_ZOffset = aZOffset * scale;
				}
			}
			// The base scale is captured after any resolution scaling and multiplied by the
			// configured pixels-per-unit on x and y. Draw multiplies against it, so the
			// transform's own scale is overwritten on every Draw.
			m_BaseScale = m_Transform.localScale;
			m_BaseScale.x *= MultiSprite.GetConfig().m_PixelPerUnit;
			m_BaseScale.y *= MultiSprite.GetConfig().m_PixelPerUnit;
			// Nothing in this class clears the flag, so ValidateIsDirty always returns true.
			m_IsDirty = true;
		}

		override public void Destroy()
		{
			m_Transform = null;
		}

		/// <summary>
		/// m_ParentMatrix must be set before this is called.
		/// </summary>
		internal override void Draw(int aSubMeshId, ref MeshInfo aMeshVertexInfo)
		{
			_tempVec01.x = m_ParentMatrix[0];
			_tempVec01.y = m_ParentMatrix[1];
			// Each scale is the length of its matrix column, signed by its own axis component.
			// This sign keeps mirrored axes as negative scale.
			_tempScale.x = Mathf.Sign(_tempVec01.x) * _tempVec01.magnitude;
			
			_tempVec34.x = m_ParentMatrix[3];
			_tempVec34.y = m_ParentMatrix[4];
			_tempScale.y = Mathf.Sign(_tempVec34.y) * _tempVec34.magnitude;

			_tempScale.z = 1.0f;

			// Dividing by the signed scale leaves (cos, sin). Acos gives an angle from 0 to π, and
			// a negative sine flips it. For example, column (0,-2) becomes (0,-1), and acos gives
			// π/2, so the result is -90°.
			_tempVec01 /= _tempScale.x;
			_tempVec01.x = Mathf.Acos(_tempVec01.x);
			_tempVec01.y = Mathf.Asin(_tempVec01.y);
			if (_tempVec01.y < 0.0f)
			{
				_tempVec01.x *= -1;
			}
			_tempRotation = Quaternion.Euler(0.0f, 0.0f, _tempVec01.x * Mathf.Rad2Deg);

			_tempPosition.x = m_ParentMatrix[6];
			_tempPosition.y = m_ParentMatrix[7];
			// Depth comes from the z offset, not from the 2D matrix.
			_tempPosition.z = m_ZOffset;

			m_Transform.localPosition = _tempPosition;
			m_Transform.localRotation = _tempRotation;

			m_Transform.localScale = Vector3.Scale(m_BaseScale, _tempScale);
		}

		internal override bool ValidateIsDirty()
		{
			return m_IsDirty;
		}

		internal override AbstractMultiSpriteAttachable GetChildren(string aAttachPointPath)
		{
			return null;
		}

		public override bool AttachMultiSprite(string aAttachPointPath, AbstractMultiSpriteAttachable aMultiSprite)
		{
			m_Logger.LogError("AttachGameObject cannot attach children.");
			return false;
		}

		public override bool DetachMultiSprite(string aAttachPointPath)
		{
			m_Logger.LogError("AttachGameObject cannot detach children.");
			return false;
		}

		public override bool SetAttachPointColor(string aAttachPointPath, Color aColor)
		{
			m_Logger.LogError("AttachGameObject cannot attach children.");
			return false;
		}

		internal override void SetFrameColorEffect(Color aColor)
		{
			//Do nothing
		}

		internal override void SetOverrideColorEffect(Color aColor, bool aRecursiveInAttachPoints = false)
		{
			//Do nothing
		}
	}
}
