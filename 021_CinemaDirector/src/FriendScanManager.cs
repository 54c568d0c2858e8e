/*
 * On start, asks the game screen manager singleton to show the friend scan widget screen.
 */
using UnityEngine;
using BelmeZa;

public class FriendScanManager : UnityBehaviour
{
	void Start()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.FriendScanScreen);
	}
}
