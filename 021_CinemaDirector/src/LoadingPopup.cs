/*
 * A popup that takes no init data. Closing it fires the Out trigger on the first Animator found on
 * it or its children and hides it as a widget screen.
 */
using UnityEngine;
using BelmeZa;

public class LoadingPopup : UIScreen
{
	public override void InitInfos(object aInfos)
	{

	}

	public void CloseLoadingPopup()
	{
		GetComponentInChildren<Animator>().SetTrigger("Out");
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}
}
