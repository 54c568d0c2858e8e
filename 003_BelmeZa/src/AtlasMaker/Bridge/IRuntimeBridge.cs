using BelmeZa.CommonInterface.RData;
using UnityEngine;

namespace BelmeZa.AtlasMaker.Bridge
{
	/// <summary>
	/// What the atlas maker reads from the running program.
	/// </summary>
	public interface IRuntimeBridge
	{
		UnityEngine.ILogger Logger { get; set; }
		IApplication Application { get; set; }
		IResolution Resolution { get; set; }
		IExternal External { get; set; }
	}

	public interface IApplication
	{
		string dataPath { get; }
	}

	public interface IResolution
	{
		string MainResolutionReferenceName { get; }
	}

	public interface IExternal
	{
		T GetAsset<T>(IRData aRData) where T : Object;
		T GetAsset<T>(IRData aRData, bool aDirectCast) where T : Object;
		Coroutine LoadAsset(IRData aRData);
		AtlasData GetAtlasData(IAtlasIgloo aAtlas, int aEnumIndex);
		AtlasData GetMainAtlasData(IAtlasIgloo aAtlas);
	}
}
