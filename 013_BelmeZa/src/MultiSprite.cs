using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Sprite assembled from atlas cells: it loads its atlas and AnimInfo through the shared
	/// managers, plays the animation with an AnimationController and draws the current frame, with
	/// what hangs on its attach points, into the mesh of its MeshFilter.
	/// </summary>
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class MultiSprite : MonoBehaviour
	{
		private const string CONFIG_PATH = "MultiSpriteConfig";
		private static MultiSpriteConfig s_Config;

		public RData m_AtlasRData;
		public RData m_TextureRData;
		public RData m_AnimRData;
		public AnimationController.PlayMode m_PlayMode = AnimationController.PlayMode.PLAYMODE_LOOP;
		public float m_AnimTimeScale = 1f;

		public ushort m_CurrentFrame;

		private TextureAtlas m_Atlas;
		private AnimInfo m_AnimInfo;
		/// <summary>
		/// The key AnimInfoManager gave out, to release with; it differs from m_AnimRData when the
		/// resolution is switched.
		/// </summary>
		private RData m_LoadedAnimRData;
		private AnimationController m_AnimationController;
		private Dictionary<string, AbstractMultiSpriteAttachable> m_Attachables = new Dictionary<string, AbstractMultiSpriteAttachable>();
		private AbstractMultiSpriteAttachable.MeshInfo m_MeshInfo = new AbstractMultiSpriteAttachable.MeshInfo();
		private AbstractMultiSpriteAttachable.Quad m_Quad = new AbstractMultiSpriteAttachable.Quad();
		private float[] m_FrameMatrix = new float[9];
		private OptiList<int> m_Triangles = new OptiList<int>();
		private Mesh m_Mesh;
		private bool m_IsDirty;

		/// <summary>
		/// Read once from Resources; without that asset the defaults apply.
		/// </summary>
		public static MultiSpriteConfig GetConfig()
		{
			if (s_Config == null)
			{
				s_Config = Resources.Load<MultiSpriteConfig>(CONFIG_PATH) ?? ScriptableObject.CreateInstance<MultiSpriteConfig>();
			}
			return s_Config;
		}

		public static bool UseMultiSpriteResolution()
		{
			return GetConfig().m_UseMultiSpriteResolution;
		}

		public static Shader GetDefaultShader()
		{
			return Shader.Find(GetConfig().m_DefaultShader);
		}

		void Start()
		{
			m_Atlas = TextureAtlasManager.Instance.GetTextureAtlas(m_AtlasRData, m_TextureRData);
			m_AnimInfo = AnimInfoManager.Instance.GetAnimInfo(m_AnimRData, out m_LoadedAnimRData);
			m_Mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_Mesh;
			m_AnimationController = new AnimationController(this, m_AnimInfo, m_AnimTimeScale);
			m_AnimationController.Play(m_PlayMode);
		}

		void Update()
		{
			m_AnimationController.Update();
			foreach (AbstractMultiSpriteAttachable attachable in m_Attachables.Values)
			{
				m_IsDirty |= attachable.ValidateIsDirty();
			}
			if (m_IsDirty)
			{
				Draw();
			}
		}

		void OnDestroy()
		{
			// Nothing was loaded when the sprite never started.
			if (m_AnimationController == null)
			{
				return;
			}
			m_AnimationController.Destroy();
			foreach (AbstractMultiSpriteAttachable attachable in m_Attachables.Values)
			{
				attachable.Destroy();
			}
			TextureAtlasManager.Instance.ReleaseTextureAtlas(m_Atlas);
			AnimInfoManager.Instance.ReleaseAnimInfo(m_LoadedAnimRData);
		}

		public void SetFrame(ushort aFrameIndex)
		{
			m_CurrentFrame = aFrameIndex;
			m_IsDirty = true;
		}

		/// <summary>
		/// Hangs aAttachable on the attach point named aAttachPointPath: it is drawn in every frame
		/// that shows that attach point, with the attach point's matrix and offset.
		/// </summary>
		public void AttachMultiSprite(string aAttachPointPath, AbstractMultiSpriteAttachable aAttachable)
		{
			m_Attachables[aAttachPointPath] = aAttachable;
			m_IsDirty = true;
		}

		/// <summary>
		/// Cells are quads in one submesh of the atlas material; an attachable met in between closes
		/// that submesh first, so the draw order of the frame is kept.
		/// </summary>
		private void Draw()
		{
			m_IsDirty = false;
			m_MeshInfo.Reset();
			int triangleCount = 0;
			foreach (AnimInfo.MatrixAnimationFrame frame in m_AnimInfo.m_MatrixAnimationFrameVec[m_CurrentFrame].m_Frames)
			{
				m_FrameMatrix[0] = frame.m_ScaledMat[0];
				m_FrameMatrix[1] = frame.m_ScaledMat[1];
				m_FrameMatrix[3] = frame.m_ScaledMat[2];
				m_FrameMatrix[4] = frame.m_ScaledMat[3];
				m_FrameMatrix[6] = frame.m_ScaledMat[4];
				m_FrameMatrix[7] = frame.m_ScaledMat[5];
				m_FrameMatrix[8] = 1f;
				short index = frame.m_CellIdx.m_CellIndex;

				if (frame.m_CellIdx.m_IsAttachPoint)
				{
					AbstractMultiSpriteAttachable attachable;
					if (m_Attachables.TryGetValue(m_AnimInfo.GetAttachPointName(index), out attachable))
					{
						triangleCount = AddCellSubMesh(triangleCount);
						attachable.m_ParentMatrix = m_FrameMatrix;
						attachable.m_PositionOffset = m_AnimInfo.m_AttachPointOffset[index];
						attachable.Draw(m_MeshInfo.m_SubmeshCount, ref m_MeshInfo);
					}
					continue;
				}

				// Cell rects are in pixels of the shipped texture; the quad keeps the exported size.
				TextureAtlas.Cell cell = m_Atlas.m_Cells[index];
				m_Quad.SetUV(m_Atlas.m_PreCalcUVs[index * 4], m_Atlas.m_PreCalcUVs[index * 4 + 1], m_Atlas.m_PreCalcUVs[index * 4 + 2], m_Atlas.m_PreCalcUVs[index * 4 + 3], cell.m_Rotated);
				m_Quad.FastUpdateValue(m_FrameMatrix, cell.m_Width / m_Atlas.m_Ratio, cell.m_Height / m_Atlas.m_Ratio, cell.m_OffsetX, cell.m_OffsetY);

				m_MeshInfo.Extend(4);
				int vertexIndex = m_MeshInfo.m_VertexCount;
				for (int i = 0; i < 4; i++)
				{
					m_MeshInfo.m_Vertices[vertexIndex + i] = m_Quad.m_Vertices[i];
					m_MeshInfo.m_UVs[vertexIndex + i] = m_Quad.m_UV[i];
					m_MeshInfo.m_ColorModulate[vertexIndex + i] = frame.m_ColorModulate;
					m_MeshInfo.m_ColorAdd[vertexIndex + i] = frame.m_ColorAdd;
				}
				m_MeshInfo.m_VertexCount += 4;

				// The two triangles of AttachSprite: 0-1-2 and 2-1-3.
				m_Triangles.Resize(triangleCount + 6);
				m_Triangles[triangleCount++] = vertexIndex;
				m_Triangles[triangleCount++] = vertexIndex + 1;
				m_Triangles[triangleCount++] = vertexIndex + 2;
				m_Triangles[triangleCount++] = vertexIndex + 2;
				m_Triangles[triangleCount++] = vertexIndex + 1;
				m_Triangles[triangleCount++] = vertexIndex + 3;
			}
			AddCellSubMesh(triangleCount);
			ApplyMesh();
		}

		private int AddCellSubMesh(int aTriangleCount)
		{
			if (aTriangleCount > 0)
			{
				m_MeshInfo.AddSubMesh(m_Atlas.m_Material, m_Triangles.ToArray(), aTriangleCount);
			}
			return 0;
		}

		/// <summary>
		/// The mesh takes the vertices in use and the triangles of every submesh, and the renderer
		/// one material per submesh.
		/// </summary>
		private void ApplyMesh()
		{
			int vertexCount = m_MeshInfo.m_VertexCount;
			Vector3[] vertices = new Vector3[vertexCount];
			Vector2[] uvs = new Vector2[vertexCount];
			Color[] colors = new Color[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				vertices[i] = m_MeshInfo.m_Vertices[i];
				uvs[i] = m_MeshInfo.m_UVs[i];
				colors[i] = m_MeshInfo.m_ColorModulate[i];
			}

			List<int> triangles = new List<int>();
			Material[] materials = new Material[m_MeshInfo.m_SubmeshCount];
			for (int i = 0; i < m_MeshInfo.m_SubmeshCount; i++)
			{
				for (int j = 0; j < m_MeshInfo.m_Triangles[i].Length; j++)
				{
					triangles.Add(m_MeshInfo.m_Triangles[i][j]);
				}
				materials[i] = m_MeshInfo.m_Materials[i];
			}

			m_Mesh.vertices = vertices;
			m_Mesh.uv = uvs;
			m_Mesh.colors = colors;
			m_Mesh.triangles = triangles.ToArray();
			GetComponent<MeshRenderer>().sharedMaterials = materials;
		}
	}
}
