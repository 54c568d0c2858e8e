/*
 * Renders one Unity Sprite as a single textured quad, which becomes its own submesh of the
 * multi-sprite mesh. The constructor copies the material. ConvertSprite works out the quad's size
 * in the configured pixel units, the inner UVs of the sprite's packed rect, and a local matrix
 * that shifts the quad from the pivot to its lower-left corner. Each Draw combines that matrix
 * with the parent matrix and writes four vertices with white multiply and zero add color. It then
 * appends two triangles and the material as a new submesh.
 */
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.Sprites;

namespace BelmeZa {
	public class AttachSprite : AbstractMultiSpriteAttachable
	{
		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AttachSprite).ToString());

		private Sprite m_Sprite;
		private Material m_Material;
		private Vector3 m_Size;
		private Vector2[] m_UV;
		private Quad m_Quad = new Quad();
		private MultiSpriteMat3x3 m_SymbolMatrix;
		private float[] m_TempMatrix = new float [9];
		private int[] m_Triangles = new int[6];
		private bool m_IsDirty;
		private float m_TempFloat;
		private Vector3 m_TempVector3;
		private Vector2 m_TempVector2;
		private Color32 m_TempColor32 = new Color32 (0xff, 0xff, 0xff, 0xff);
		private Vector4 m_TempVector4 = Vector4.zero;

		public AttachSprite(Sprite aSprite, Material aMaterial) {
			m_Sprite = aSprite;
			// The copy lets ConvertSprite assign the sprite's texture without changing the shared
			// material passed in.
			m_Material = new Material(aMaterial);
			ConvertSprite();
			m_IsDirty = true;
		}

		private void ConvertSprite() {
			m_Quad = new Quad();
			Texture2D texture = m_Sprite.texture;
			Rect textureRect = m_Sprite.textureRect;
			m_Size = m_Sprite.bounds.size;
			// Bounds are in Unity world units; multiplying by the configured pixels-per-unit gives
			// the mesh's pixel units.
			m_Size *= MultiSprite.GetConfig().m_PixelPerUnit; //because we multiplied 0.01 for PixelPerUnit 100, 

			Vector4 uvVector = DataUtility.GetInnerUV(m_Sprite);
			// The order is left-bottom, right-bottom, left-top, right-top, the same as Quad's
			// corner order. DataUtility.GetInnerUV returns (minU, minV, maxU, maxV).
			m_UV = new Vector2[] {
				new Vector2(uvVector.x, uvVector.y),
				new Vector2(uvVector.z, uvVector.y),
				new Vector2(uvVector.x, uvVector.w),
				new Vector2(uvVector.z, uvVector.w),
			};

			m_Material.mainTexture = texture;

			m_SymbolMatrix[0] = 1.0f;  m_SymbolMatrix[1] = 0.0f; m_SymbolMatrix[2] = 0.0f;
			m_SymbolMatrix[3] = 0.0f;  m_SymbolMatrix[4] = 1.0f; m_SymbolMatrix[5] = 0.0f;
			// The translation is the bounds center minus half the rect size, scaled to pixel
			// units. For example, a 100-pixel-wide sprite at 100 ppu with its center at 0 and
			// config ppu 100 gives -50, so the quad spans -50 to 50.
			m_SymbolMatrix[6] = (-((textureRect.width / 2.0f / m_Sprite.pixelsPerUnit) - m_Sprite.bounds.center.x)) * MultiSprite.GetConfig().m_PixelPerUnit;
			m_SymbolMatrix[7] = (-((textureRect.height / 2.0f / m_Sprite.pixelsPerUnit) - m_Sprite.bounds.center.y)) * MultiSprite.GetConfig().m_PixelPerUnit;
			m_SymbolMatrix[8] = 1.0f;
		}

		override public void Destroy() {
			m_Sprite = null;
			m_Material = null;
		}

		/// <summary>
		/// Extend must run before reading the count, because the new quad's slots start at the old
		/// m_VertexCount.
		/// </summary>
		internal override void Draw(int aSubMeshId, ref MeshInfo aMeshVertexInfo) {
			// reserve memory
			aMeshVertexInfo.Extend(4);
			int vertexIndex = aMeshVertexInfo.m_VertexCount;
			// create a real-time matrix in order not to pollute the matrix of this symbol.
			for(int i = 0; i < 9; i++) {
				m_TempMatrix[i] = m_SymbolMatrix[i];
			}
			// Computes parent × symbol as a 2D affine product. m_TempFloat holds each new
			// first-row value, because the second-row formula still needs the old one. A null
			// parent leaves the symbol matrix as is.
			if (m_ParentMatrix != null) {
				m_TempFloat        = m_ParentMatrix[0] * m_TempMatrix[0] + m_ParentMatrix[3] * m_TempMatrix[1];
				m_TempMatrix[1] = m_ParentMatrix[1] * m_TempMatrix[0] + m_ParentMatrix[4] * m_TempMatrix[1];
				m_TempMatrix[0]  = m_TempFloat;
				m_TempFloat        = m_ParentMatrix[0] * m_TempMatrix[3] + m_ParentMatrix[3] * m_TempMatrix[4];
				m_TempMatrix[4] = m_ParentMatrix[1] * m_TempMatrix[3] + m_ParentMatrix[4] * m_TempMatrix[4];
				m_TempMatrix[3]  = m_TempFloat;
				m_TempFloat        = m_ParentMatrix[0] * m_TempMatrix[6] + m_ParentMatrix[3] * m_TempMatrix[7] + m_ParentMatrix[6];
				m_TempMatrix[7] = m_ParentMatrix[1] * m_TempMatrix[6] + m_ParentMatrix[4] * m_TempMatrix[7] + m_ParentMatrix[7];
				m_TempMatrix[6]  = m_TempFloat;
			}
	
			m_Quad.FastUpdateValue(m_TempMatrix, m_Size.x, m_Size.y, 0.0f+m_PositionOffset.x, 0.0f+m_PositionOffset.y);
			for(int i = 0; i < 4; i++) {
				m_TempVector3.x = m_Quad.m_Vertices[i].x;
				m_TempVector3.y = m_Quad.m_Vertices[i].y;
				m_TempVector3.z = m_Quad.m_Vertices[i].z;
		
				aMeshVertexInfo.m_Vertices[vertexIndex+i] = m_TempVector3;
	
				m_TempVector2.x =  m_UV[i].x;
				m_TempVector2.y =  m_UV[i].y;
				aMeshVertexInfo.m_UVs[vertexIndex+i] = m_TempVector2;

				aMeshVertexInfo.m_ColorModulate[vertexIndex+i] = m_TempColor32;
				aMeshVertexInfo.m_ColorAdd[vertexIndex+i]      = m_TempVector4;
			}

			// Two triangles, (0,1,2) and (2,1,3), cover the bottom-left, bottom-right, top-left
			// and top-right corners.
			m_Triangles[0] = vertexIndex;
			m_Triangles[1] = vertexIndex+1;
			m_Triangles[2] = vertexIndex+2;
			m_Triangles[3] = vertexIndex+2;
			m_Triangles[4] = vertexIndex+1;
			m_Triangles[5] = vertexIndex+3;

			// The count is raised only after all four slots are written. AddSubMesh copies
			// m_Triangles, so the array can be reused on the next Draw.
			aMeshVertexInfo.m_VertexCount += 4;
			aMeshVertexInfo.AddSubMesh(m_Material, m_Triangles, m_Triangles.Length);
			
			// Nothing in this class sets the flag back to true after the first Draw.
			m_IsDirty = false;
		}

		internal override bool ValidateIsDirty() {
			return m_IsDirty;
		}

		internal override AbstractMultiSpriteAttachable GetChildren(string aAttachPointPath)
		{
			return null;
		}

		public override bool AttachMultiSprite(string aAttachPointPath, AbstractMultiSpriteAttachable aMultiSprite)
		{
			m_Logger.LogError("AttachSprite cannot attach children.");
			return false;
		}

		public override bool DetachMultiSprite(string aAttachPointPath)
		{
			m_Logger.LogError("AttachSprite cannot attach children.");
			return false;
		}

		public override bool SetAttachPointColor(string aAttachPointPath, Color aColor)
		{
			m_Logger.LogError("AttachSprite cannot attach children.");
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
