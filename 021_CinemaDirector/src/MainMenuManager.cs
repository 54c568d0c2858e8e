/*
 * Initializes the LegoIdManager singleton on awake if no instance exists yet.
 */
using UnityEngine;
using BelmeZa;

public class MainMenuManager : MonoBehaviour 
{
	private void Awake()
	{
		if(!MonoSingleton<LegoIdManager>.IsInstantiated)
		{
			MonoSingleton<LegoIdManager>.Instance.Initialize();
		}
	}
}
