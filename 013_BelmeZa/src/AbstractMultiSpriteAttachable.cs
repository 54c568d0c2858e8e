/*
 * Defines the common contract for items attached to a multi-sprite, plus two helpers they use to
 * build geometry. An attachable draws itself into a shared MeshInfo, reports whether it still
 * needs drawing, and handles or rejects attaching children and colors by attach-point path.
 * MeshInfo collects per-vertex lists with a running vertex count, and one triangle list and
 * material per submesh. A drawer calls Extend, writes its slots starting at m_VertexCount, then
 * raises the count. Quad turns a 3x3 matrix stored as nine floats into four corner positions, and
 * atlas cell data into matching UVs.
 */
using BelmeZa.Logging;
using UnityEngine;

namespace BelmeZa
{
	public abstract class AbstractMultiSpriteAttachable
	{
		/// <summary>
		/// Added to the quad's local corner offsets by AttachSprite before its matrix is applied.
		/// </summary>
		internal Vector2 m_PositionOffset;
		/// <summary>
		/// A 3x3 matrix as nine floats: indices 0,1 are the transformed x axis, 3,4 the y axis, and
		/// 6,7 the translation. AttachSprite accepts null here; AttachGameObject reads it directly.
		/// </summary>
		internal float[] m_ParentMatrix;

		internal abstract void Draw(int aSubMeshId, ref MeshInfo aMeshVertexInfo);
		internal abstract bool ValidateIsDirty();
		internal abstract AbstractMultiSpriteAttachable GetChildren(string aAttachPointPath);

		public abstract void Destroy();
		public abstract bool AttachMultiSprite(string aAttachPointPath, AbstractMultiSpriteAttachable aMultiSprite);
		public abstract bool DetachMultiSprite(string aAttachPointPath);
		public abstract bool SetAttachPointColor(string aAttachPointPath, Color aColor);
		internal abstract void SetFrameColorEffect(Color aColor);
		internal abstract void SetOverrideColorEffect(Color aColor, bool aRecursiveInAttachPoints = false);

		internal class MeshInfo
		{
			public OptiList<Vector3> m_Vertices = new OptiList<Vector3>();
			public OptiList<Vector2> m_UVs = new OptiList<Vector2>();
			public OptiList<Color32> m_ColorModulate = new OptiList<Color32>();
			public OptiList<Vector4> m_ColorAdd = new OptiList<Vector4>();

			public int m_VertexCount = 0;
			public OptiList<OptiList<int>> m_Triangles = new OptiList<OptiList<int>>();
			public OptiList<Material> m_Materials = new OptiList<Material>(false);
			public int m_SubmeshCount = 0;

			public void Reset()
			{
				m_VertexCount = 0;
				m_SubmeshCount = 0;

				m_Vertices.Resize(0);
				m_UVs.Resize(0);
				m_ColorModulate.Resize(0);
				m_ColorAdd.Resize(0);
				m_Triangles.Resize(0);
				m_Materials.Resize(0);
			}

			/// <summary>
			/// Grows the four vertex lists to m_VertexCount + aSize but leaves m_VertexCount alone.
			/// The caller fills the new slots and then adds aSize itself. For example, with a count
			/// of 8, Extend(4) gives lists of 12, and the new slots are 8 to 11.
			/// </summary>
			public void Extend(int aSize)
			{
				m_Vertices.Resize(m_VertexCount + aSize);
				m_UVs.Resize(m_VertexCount + aSize);
				m_ColorModulate.Resize(m_VertexCount + aSize);
				m_ColorAdd.Resize(m_VertexCount + aSize);
			}

			public void Resize(int aSize)
			{
				m_Vertices.Resize(aSize);
				m_UVs.Resize(aSize);
				m_ColorModulate.Resize(aSize);
				m_ColorAdd.Resize(aSize);
			}

			/// <summary>
			/// Appends one submesh. It grows the outer triangle list by one, sizes the new inner
			/// list to aLength, and copies the first aLength indices into the array returned by
			/// that list's ToArray. It then stores the material at the same index.
			/// </summary>
			public void AddSubMesh(Material aMaterial, int[] aTriangles, int aLength)
			{
				//m_SubmeshCount is increased by 1
				m_SubmeshCount++;

				m_Triangles.Resize(m_SubmeshCount);
				m_Triangles[m_SubmeshCount - 1].Resize(aLength);
				System.Array.Copy(aTriangles, 0, m_Triangles[m_SubmeshCount - 1].ToArray(), 0, aLength);

				m_Materials.Resize(m_SubmeshCount);
				m_Materials[m_SubmeshCount - 1] = aMaterial;
			}
		}

		internal class Quad
		{
			public Vector3[] m_Vertices = new Vector3[4];
			public Vector2[] m_UV = new Vector2[4];

			private Vector4 _posX = Vector4.zero;
			private Vector4 _posY = Vector4.zero;
			private float _tempFloat = 0.0f;

			/// <summary>
			/// (posX, posY) is the cell's top-left corner in Unity UV space, where v grows upward.
			/// A rotated cell runs posZ down in v and posW across in u. Unrotated, it runs posZ
			/// across in u and posW down in v.
			/// </summary>
			public void SetUV(float posX, float posY, float posZ, float posW, byte aRotated)
			{
				if (aRotated == 1)
				{
					//UV in Unity is different from UV in artwork tools. down size is y: 1.0.
					m_UV[0].x = posX;
					m_UV[0].y = posY;
					m_UV[1].x = posX;
					m_UV[1].y = posY - posZ;
					m_UV[2].x = posX + posW;
					m_UV[2].y = posY;
					m_UV[3].x = posX + posW;
					m_UV[3].y = posY - posZ;
				}
				else
				{
					// Corners come out as bottom-left, bottom-right, top-left, top-right. For
					// example, 0.25, 0.75, 0.5, 0.25 gives corner 0 at (0.25, 0.5) and corner 3 at
					// (0.75, 0.75).
					m_UV[0].x = posX;
					m_UV[0].y = posY - posW;
					m_UV[1].x = posX + posZ;
					m_UV[1].y = posY - posW;
					m_UV[2].x = posX;
					m_UV[2].y = posY;
					m_UV[3].x = posX + posZ;
					m_UV[3].y = posY;
				}
			}

			/// <summary>
			/// Transforms the rectangle from offset to offset plus size by the matrix. The axis
			/// products are computed once into _posX and _posY and reused for all four corners.
			/// Corner order is the same as in SetUV, and z is never written. For example, an
			/// identity matrix with translation (10,20) and size 4x2 gives (10,20), (14,20),
			/// (10,22) and (14,22).
			/// </summary>
			public void FastUpdateValue(float[] aMat, float aW, float aH, float aOffsetX, float aOffsetY)
			{
				_tempFloat = aOffsetX + aW;
				_posX.x = aMat[0] * aOffsetX;
				_posX.y = aMat[1] * aOffsetX;
				_posX.z = aMat[0] * _tempFloat;
				_posX.w = aMat[1] * _tempFloat;

				_tempFloat = aOffsetY + aH;
				_posY.x = aMat[3] * aOffsetY;
				_posY.y = aMat[4] * aOffsetY;
				_posY.z = aMat[3] * _tempFloat;
				_posY.w = aMat[4] * _tempFloat;

				_tempFloat = aMat[6];
				m_Vertices[0].x = _posX.x + _posY.x + _tempFloat;
				m_Vertices[1].x = _posX.z + _posY.x + _tempFloat;
				m_Vertices[2].x = _posX.x + _posY.z + _tempFloat;
				m_Vertices[3].x = _posX.z + _posY.z + _tempFloat;

				_tempFloat = aMat[7];
				m_Vertices[0].y = _posX.y + _posY.y + _tempFloat;
				m_Vertices[1].y = _posX.w + _posY.y + _tempFloat;
				m_Vertices[2].y = _posX.y + _posY.w + _tempFloat;
				m_Vertices[3].y = _posX.w + _posY.w + _tempFloat;
			}
		}
	}
}
