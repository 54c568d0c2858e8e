/*
 * Reads a binary atlas description into a TextureAtlas. It reads a header, then fields added in
 * later versions, then one rect per cell, trimming a border on old versions and applying a size
 * ratio. It then builds a material with the default shader and precomputes four UV floats per
 * cell, redoing them only when the texture's size changes. TextureAtlasManager is a lazily created
 * singleton that shares one atlas per texture with a reference count. When multi-sprite resolution
 * is in use, it rewrites resource paths to the best resolution folder. An atlas is unloaded when
 * its count drops to zero, or for all atlases on Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace BelmeZa {
	public class TextureAtlas {
		public RData m_RData = null;
		public RData m_TextureRData = null;

		public AtlasHeader m_FileHeader = new AtlasHeader();

		public Texture2D m_Texture = null;
		public Material m_Material = null;
		public bool m_HasGLow = false;
		public uint m_CellSpace = 1;
		public float m_Ratio = 1.0f;
		public UInt16 m_CellCount = 0;
		public Cell[] m_Cells = null;
		public float[] m_PreCalcUVs;

		public Rect m_Position = new Rect();

		/// <summary>
		/// Both targets are cast before loading, and a null target throws with the resource name
		/// before any bytes are parsed.
		/// </summary>
		public void Load(RData aAtlasRData, RData aTextureRData) {
			m_RData = aAtlasRData;
			m_TextureRData = aTextureRData;

			TextAsset atlasTextAsset = (TextAsset) m_RData.target;
			if (atlasTextAsset == null) {
				throw new System.Exception("Resource not found: " + m_RData.ToString());
			}

			Texture2D texture = (Texture2D) m_TextureRData.target;
			if (texture == null) {
				throw new System.Exception("Resource not found: " + m_TextureRData.ToString());
			}

			Load(atlasTextAsset.bytes, texture);
		}

		public void Load(RData aAtlasRData, Texture2D aTexture) {
			m_RData = aAtlasRData;

			TextAsset atlasTextAsset = (TextAsset) m_RData.target;
			if (atlasTextAsset == null) {
				throw new System.Exception("Resource not found: " + m_RData.ToString());
			}

			Load(atlasTextAsset.bytes, aTexture);
		}

		/// <summary>
		/// BinaryReader reads little-endian. The layout is a uint32 signature, a uint16 version, a
		/// uint16 name size and a byte page count. Then come version-gated fields, the name,
		/// per-page uint16 cell counts, and 20 bytes per cell.
		/// </summary>
		public void Load(byte[] aAtlasBytes, Texture2D aTexture2D) {
			using (MemoryStream atlasMemoryStream = new MemoryStream(aAtlasBytes)) {
				using (BinaryReader atlasReader = new BinaryReader(atlasMemoryStream)) {

					m_FileHeader.m_Signature = atlasReader.ReadUInt32();
					m_FileHeader.m_Version = atlasReader.ReadUInt16();
					m_FileHeader.m_NameSize = atlasReader.ReadUInt16();
					m_FileHeader.m_PageCount = atlasReader.ReadByte();

					// The check runs after the whole fixed header has been read, so a bad file
					// fails here, before any version-gated read.
					if (m_FileHeader.m_Signature != 1096046409u) {
						throw new System.Exception("Wrong file format or wrong endian.");
					}

					if (m_FileHeader.m_PageCount != 1) {
						throw new System.Exception("Multiple page is not supported.");
					}

					// Defaults are reset so that reloading with an older version does not keep
					// values from an earlier file.
					m_HasGLow = false;
					m_CellSpace = 1;

					if (m_FileHeader.m_Version >= 2) {
						m_HasGLow = (atlasReader.ReadByte() != 0);
					}

					if (m_FileHeader.m_Version >= 4) {
						m_CellSpace = atlasReader.ReadUInt16();
					}
					
					m_Ratio = 1.0f;
					if (m_FileHeader.m_Version >= 6) {
						m_Ratio = atlasReader.ReadSingle();
					}

					// Reads m_NameSize characters and trims trailing NUL padding.
					char[] tempName = atlasReader.ReadChars(m_FileHeader.m_NameSize);
					string atlasName = new string(tempName).TrimEnd('\0');

					m_CellCount = 0;
					// Sums each page's cell count. By this point the page count can only be 1.
					for (int i = 0 ; i < m_FileHeader.m_PageCount ; ++ i) {
						m_CellCount += atlasReader.ReadUInt16();
					}

					m_Cells = new Cell[m_CellCount];
					for (int i = 0 ; i < m_CellCount ; ++ i) {
						Cell cell = new Cell();
						cell.m_CellId = atlasReader.ReadUInt16();
						cell.m_Rotated = atlasReader.ReadByte();
						cell.m_PageIndex = atlasReader.ReadByte();
						cell.m_X = atlasReader.ReadUInt16();
						cell.m_Y = atlasReader.ReadUInt16();
						cell.m_OffsetX = atlasReader.ReadInt16();
						cell.m_OffsetY = atlasReader.ReadInt16();
						cell.m_Width = atlasReader.ReadUInt16();
						cell.m_OriginalWidth = atlasReader.ReadUInt16();
						cell.m_Height = atlasReader.ReadUInt16();
						cell.m_OriginalHeight = atlasReader.ReadUInt16();

						// Files before version 5 store each non-empty cell with a one-pixel
						// border, which is removed here. For example, x=10 and width=34 become
						// x=11 and width=32.
						if (cell.m_Width != 0 && m_FileHeader.m_Version < 5) {
							++ cell.m_X;
							++ cell.m_Y;
							cell.m_Width -= 2;
							cell.m_Height -= 2;
						}

						// Position and size are scaled and truncated to UInt16; offsets and
						// original sizes are not. For example, ratio 0.5 turns x=101 into 50.
						if (m_Ratio != 1.0f) {
							cell.m_X = (UInt16)(cell.m_X * m_Ratio); 
							cell.m_Y = (UInt16)(cell.m_Y * m_Ratio); 
							cell.m_Width = (UInt16)(cell.m_Width * m_Ratio); 
							cell.m_Height = (UInt16)(cell.m_Height * m_Ratio); 
						}

						m_Cells[i] = cell;
					}

					// SetShader runs first so that SetTexture can put the new texture on the fresh
					// material and build the UV table.
					SetShader(MultiSprite.GetDefaultShader());
					SetTexture(aTexture2D);
				}
			}
		}

		/// <summary>
		/// Outside the editor the texture asset is unloaded. The material is destroyed in every
		/// case.
		/// </summary>
		public void Unload() {
			if (!Application.isEditor) {
				Resources.UnloadAsset(m_Texture);
			}
			m_Texture = null;
			GameObject.DestroyImmediate(m_Material);
		}

		public void SetShader(string aShaderPath) {
			SetShader(Resources.Load<Shader>(aShaderPath));
		}

		/// <summary>
		/// Replaces any existing material. Anyone still holding the old one gets a destroyed
		/// object.
		/// </summary>
		public void SetShader(Shader aShader) {
			if (m_Material != null) {
				GameObject.DestroyImmediate(m_Material);
			}
			m_Material = new Material(aShader);
			m_Material.mainTexture = m_Texture;
		}

		/// <summary>
		/// UVs depend only on the texture size and the cells, so a same-size swap keeps the table.
		/// m_Cells must already hold m_CellCount cells.
		/// </summary>
		public void SetTexture(Texture2D aTexture) {
			bool changedResolution = m_Texture == null || m_Texture.width != aTexture.width || m_Texture.height != aTexture.height;
			m_Texture = aTexture;
			if (m_Material != null) {
				m_Material.mainTexture = aTexture;
			}
			
			if (changedResolution) {
				//pre calc to avoid GC on runtime
				m_PreCalcUVs = new float[m_CellCount * 4];
				for(int i = 0; i < m_CellCount; i++){
					PreCalculateUV(i * 4, m_Texture, m_Cells[i]);
				}
			}
		}

		/// <summary>
		/// Stores the left u, the top v (flipped, because cell y counts from the top), then the u
		/// and v extents. A rotated cell's width runs along v. For example, on a 256x256 texture,
		/// an unrotated cell at (64,32) of size 32x16 gives 0.25, 0.875, about 0.12305 and about
		/// 0.060547.
		/// </summary>
		private void PreCalculateUV(int aPos, Texture2D aTexture, Cell aCell){
			m_PreCalcUVs[aPos++] = aCell.m_X / (float)aTexture.width;
			m_PreCalcUVs[aPos++] = (aTexture.height - aCell.m_Y)  / (float)aTexture.height;
			if(aCell.m_Rotated == 1){
				m_PreCalcUVs[aPos++] = aCell.m_Width  / (float)aTexture.height - 0.5f / aTexture.height; //make half pixel offset to avoid bilinear at sprite edge
				m_PreCalcUVs[aPos++] = aCell.m_Height / (float)aTexture.width - 0.5f / aTexture.width;
			}else{
				m_PreCalcUVs[aPos++] = aCell.m_Width  / (float)aTexture.width - 0.5f / aTexture.width;
				m_PreCalcUVs[aPos++] = aCell.m_Height / (float)aTexture.height - 0.5f / aTexture.height;
			}
		}

 		public class AtlasHeader {
			public UInt32 m_Signature;
			public UInt16 m_Version;
			public UInt16 m_NameSize;
			public byte m_PageCount;
		}

		/// <summary>
		/// m_Rotated equal to 1 marks a rotated cell, for both SetUV and PreCalculateUV.
		/// </summary>
		public class Cell {
			public UInt16 m_CellId;
			public byte m_Rotated;
			public byte m_PageIndex;
			public UInt16 m_X;
			public UInt16 m_Y;
			public Int16 m_OffsetX;
			public Int16 m_OffsetY;
			public UInt16 m_Width;
			public UInt16 m_OriginalWidth;
			public UInt16 m_Height;
			public UInt16 m_OriginalHeight;
		}
	}

	class TextureAtlasManager {
		private static TextureAtlasManager m_Instance = null;

		public static TextureAtlasManager Instance {
			get {
				if (m_Instance == null) {
					m_Instance = new TextureAtlasManager();
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Unloads every registered atlas whatever its count. The resolution path caches are kept.
		/// </summary>
		public void Reset() {
			foreach(KeyValuePair<Texture2D, TextureAtlasCount> pair in m_TextureAtlas) {
				pair.Value.m_Atlas.Unload();
			}
			m_TextureAtlas.Clear();
		}

		/// <summary>
		/// Keyed by the atlas's texture. If that texture is already registered, the shared atlas is
		/// returned and the argument is not stored, so callers must use the return value.
		/// </summary>
		public TextureAtlas GetTextureAtlas(TextureAtlas aTextureAtlas, bool aOverrideResolution = false) {
			TextureAtlasCount textureAtlasCount;
			if (m_TextureAtlas.TryGetValue(aTextureAtlas.m_Texture, out textureAtlasCount)) {
				textureAtlasCount.m_Count++;
				return textureAtlasCount.m_Atlas;
			}
			m_TextureAtlas.Add(aTextureAtlas.m_Texture, new TextureAtlasCount(aTextureAtlas));
			return aTextureAtlas;
		}

		// MultiSprite have its' exported plugin's actual resource path here
		public TextureAtlas GetTextureAtlas(RData aAtlasRData, RData aTextureRData, bool aOverrideResolution = false) {
			// Unless aOverrideResolution is set, both paths are redirected to the best-resolution
			// folder first.
			RData atlasRData = (MultiSprite.UseMultiSpriteResolution() && !aOverrideResolution) ? GetAtlasRDataWithCurrentResolution(aAtlasRData.path, aAtlasRData.name, aAtlasRData.type) : aAtlasRData;
			RData textureRData = (MultiSprite.UseMultiSpriteResolution() && !aOverrideResolution) ? GetTextureRDataWithCurrentResolution(aTextureRData.path, aTextureRData.name, aTextureRData.type) : aTextureRData;

			// The texture is resolved before the atlas bytes, so a cache hit skips parsing. A new
			// atlas enters with a count of 1.
			Texture2D texture = (Texture2D)textureRData.target;
			TextureAtlasCount textureAtlasCount;
			if (m_TextureAtlas.TryGetValue(texture, out textureAtlasCount)) {
				textureAtlasCount.m_Count++;
				return textureAtlasCount.m_Atlas;
			}

			TextureAtlas atlas = new TextureAtlas();
			atlas.Load(atlasRData, textureRData);
				
			m_TextureAtlas.Add(atlas.m_Texture, new TextureAtlasCount(atlas));
			return atlas;
		}

		/// <summary>
		/// Outside the editor, the resolved RData is cached per original path and reused on later
		/// calls. In the editor a new one is built on each call.
		/// </summary>
		private RData GetAtlasRDataWithCurrentResolution(string aPath, string aName, System.Type aType) {
			if (!Application.isEditor && m_RDataResolutionAtlasMap.ContainsKey(aPath)) {
				return m_RDataResolutionAtlasMap[aPath];
			}

			RData rdata = new RData(GetPathWithCurrentResolution(aPath), aName, aType);
			if (!Application.isEditor) {
				m_RDataResolutionAtlasMap.Add(aPath, rdata);
			}
			return rdata;
		}

		private RData GetTextureRDataWithCurrentResolution(string aPath, string aName, System.Type aType) {
			if (!Application.isEditor && m_RDataResolutionTextureMap.ContainsKey(aPath)) {
				return m_RDataResolutionTextureMap[aPath];
			}

			RData rdata = new RData(GetPathWithCurrentResolution(aPath), aName, aType);
			if (!Application.isEditor) {
				m_RDataResolutionTextureMap.Add(aPath, rdata);
			}
			return rdata;
		}

		/// <summary>
		/// For example, with best resolution B and A as another configured resolution: "x/y"
		/// becomes "x/y/B", "x/y/A" becomes "x/y/B", and "x/y/B" stays as it is.
		/// </summary>
		private string GetPathWithCurrentResolution(string aPath) {
			string bestResolution = ResolutionManager.BestResolution.m_ResolutionNameInEnum;

			// 이미 지금 Resolution 으로 결정된 상태일 경우
			if (aPath.EndsWith("/" + bestResolution)) {
				return aPath;
			} 
			// 이미 다른 Resolution 으로 결정된 상태일 경우
			else if (EndsWithExistingResolution(aPath)) {
				return aPath.Substring(0, aPath.LastIndexOf("/", StringComparison.InvariantCulture)) + "/" + bestResolution;
			}

			//아직 Resolution 정보가 없는 상태일 경우.
			return aPath + "/" + bestResolution;
		}

		/// <summary>
		/// True when the path ends in "/" plus any configured resolution name.
		/// </summary>
		private bool EndsWithExistingResolution(string aPath) {
			foreach(ResolutionData resolutionData in ResolutionIglooConfig.ResolutionData) {
				if (aPath.EndsWith("/" + resolutionData.m_ResolutionNameInEnum)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only paths with no resolution suffix are redirected. A path that already ends in a
		/// resolution name is used unchanged to find the texture key.
		/// </summary>
		public void ReleaseTextureAtlas(RData aTextureAtlasRData) {
			RData textureRData = (MultiSprite.UseMultiSpriteResolution() && !EndsWithExistingResolution(aTextureAtlasRData.path)) ? GetTextureRDataWithCurrentResolution(aTextureAtlasRData.path, aTextureAtlasRData.name, aTextureAtlasRData.type) : aTextureAtlasRData;
			ReleaseTextureAtlas((Texture2D) textureRData.target);
		}
		
		public void ReleaseTextureAtlas(TextureAtlas aTextureAtlas) {
			ReleaseTextureAtlas(aTextureAtlas.m_Texture);
		}

		/// <summary>
		/// Null or unregistered textures are ignored. Otherwise the count is decremented, and at
		/// zero the atlas is unloaded and removed.
		/// </summary>
		private void ReleaseTextureAtlas(Texture2D aTexture) {
			if (aTexture == null) {
				return;
			}

			TextureAtlasCount textureAtlasCount;
			if (m_TextureAtlas.TryGetValue(aTexture, out textureAtlasCount)) {
				if (--textureAtlasCount.m_Count <= 0) {
					textureAtlasCount.m_Atlas.Unload();
					m_TextureAtlas.Remove(aTexture);
				}
			}
		}

		private Dictionary<string, RData> m_RDataResolutionTextureMap = new Dictionary<string, RData>();
		private Dictionary<string, RData> m_RDataResolutionAtlasMap = new Dictionary<string, RData>();
		private Dictionary<Texture2D, TextureAtlasCount> m_TextureAtlas = new Dictionary<Texture2D, TextureAtlasCount>();

		/// <summary>
		/// The count starts at 1 for the caller that first registers the atlas.
		/// </summary>
		private class TextureAtlasCount {
			public TextureAtlas m_Atlas;
			public int m_Count = 1;

			public TextureAtlasCount(TextureAtlas atlas) {
				m_Atlas = atlas;
			}
		}
	}
}
