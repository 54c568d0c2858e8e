using System.Collections;
using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Serves RData targets and levels; the last one registered with Data is used.
	/// </summary>
	public interface IDataLoader
	{
		MonoBehaviour GetInstance();
		/// <summary>
		/// Yields the loaded object last.
		/// </summary>
		IEnumerator LoadResources(RData aData);
		IEnumerator LoadLevel(RData aData);
		UnityEngine.Object GetResources(RData aData);
		bool IsAvailable(RData aData, out string aErrorMessage);
	}
}
