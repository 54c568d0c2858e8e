/*
 * Intro popup that either opens the gauntlet from the world map HUD or closes and gives control
 * back to the world map character; both paths hide the popup and run the optional callback from
 * InitInfos.
 */
using BelmeZa;

public class BossGauntletPopupIntro : UIScreen
{
	private System.Action m_Callback;

	public override void InitInfos(object aInfos)
	{
		object[] array = (object[])aInfos;
		if (array != null && array.Length > 0)
		{
			m_Callback = (System.Action)array[0];
		}
		base.InitInfos(aInfos);
	}

	private void Start()
	{
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCloseClicked);
	}

	public void OnGauntletClicked()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		MonoSingleton<WorldMapManager>.Instance.WorldMapHud.OnGauntletClick();
		if (m_Callback != null)
		{
			m_Callback();
		}
	}

	public void OnCloseClicked()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClicked);
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		// Closing without entering the gauntlet re-enables the world map controls before the
		// callback runs.
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
		if (m_Callback != null)
		{
			m_Callback();
		}
	}

	private void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClicked);
		base.OnDestroy();
	}
}
