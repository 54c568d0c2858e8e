using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace BelmeZa
{
	public enum AtlasMakerCacheState
	{
		Null,
		Loading,
		Loaded,
		Error
	}

	public enum AtlasGenerationState
	{
		NotGenerated,
		Generated
	}

	public interface IAtlasMakerCacheManager
	{
		/// <summary>
		/// Runs a cache load coroutine.
		/// </summary>
		void Coroutine(IEnumerator aEnumerator);

		void ClearCache();
	}

	/// <summary>
	/// Atlases and sprites marked persistent stay loaded when their last user releases them. Marks
	/// are counted: each Set needs a Remove.
	/// </summary>
	public interface ICachePersistencyController
	{
		void SetPersistent(IAtlasIgloo aAtlas);
		void SetPersistent(string aAtlasName);
		void SetPersistent(IAtlasIgloo aAtlas, string aSpriteName);
		void SetPersistent(string aAtlasName, string aSpriteName);
		void SetPersistent(IAtlasIgloo aAtlas, IList<string> aSpriteNames);
		void SetPersistent(string aAtlasName, IList<string> aSpriteNames);
		void RemovePersistency(IAtlasIgloo aAtlas);
		void RemovePersistency(string aAtlasName);
		void RemovePersistency(IAtlasIgloo aAtlas, string aSpriteName);
		void RemovePersistency(string aAtlasName, string aSpriteName);
		void RemovePersistency(IAtlasIgloo aAtlas, IList<string> aSpriteNames);
		void RemovePersistency(string aAtlasName, IList<string> aSpriteNames);
		bool IsPersistent(IAtlasIgloo aAtlas);
		bool IsPersistent(string aAtlasName);
		bool IsPersistent(IAtlasIgloo aAtlas, string aSpriteName);
		bool IsPersistent(string aAtlasName, string aSpriteName);
	}

	/// <summary>
	/// A cached atlas texture, with the atlas data it was read from.
	/// </summary>
	internal interface ITextureCacheHandle : IAtlasMakerCacheHandle<UnityEngine.Texture2D>
	{
		AtlasData AtlasData { get; }
	}

	/// <summary>
	/// The cached variations (flip or pivot) of one sprite.
	/// </summary>
	internal interface ICacheSpriteHandleStorage
	{
		void Add(AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle);
		AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find(bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride);
		void ReleaseAll();
		void DebugPrintInfos(StringBuilder aStringBuilder);
	}
}
