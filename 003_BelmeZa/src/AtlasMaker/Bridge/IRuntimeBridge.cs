using BelmeZa.CommonInterface.RData;
using UnityEngine;

namespace BelmeZa.AtlasMaker.Bridge
{
	/// <summary>
	/// What the atlas maker reads from the running program.
	/// </summary>
	public interface IRuntimeBridge
	{
		IExternal External { get; }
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
		T GetAsset<T>(IRData aRData, bool aDirectCast) where T : Object;
		Coroutine LoadAsset(IRData aRData);
		AtlasData GetAtlasData(IAtlasIgloo aAtlas, int aEnumIndex);
	}
}
