/*
 * Base component listing resources to load. Its PreLoad and UnLoad start coroutines that end at
 * once unless a subclass overrides the _Internal methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class PreloaderData : MonoBehaviour
{
	public List<BelmeZa.RData> m_DataToLoad = new List<BelmeZa.RData>();

	public virtual List<BelmeZa.RData> GetRDataToLoad()
	{
		return m_DataToLoad;
	}

	public virtual Coroutine PreLoad()
	{
		return this.StartCoroutineAdvanced(PreLoad_Internal());
	}

	protected virtual IEnumerator PreLoad_Internal()
	{
		yield break;
	}

	public virtual Coroutine UnLoad()
	{
		return this.StartCoroutineAdvanced(UnLoad_Internal());
	}

	protected virtual IEnumerator UnLoad_Internal()
	{
		yield break;
	}
}
