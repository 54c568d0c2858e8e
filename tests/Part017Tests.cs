/*
 * Tests drive a ScreenManager instantiated from its Resources prefab. They show, hide and change
 * screens, then step the engine loop a fixed number of frames so intros, outros and loading finish
 * before they assert. Each test starts from a reset loop and a manager kept across scene loads.
 * Layer parents are named "index - name", such as "0 - Main". A screen's input is judged by its
 * first child GraphicRaycaster, and its stacking by the depth of its first camera.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Part 017: the screen manager from its prefab, with the layers of Igloo/LayerSettings and the
/// screen prefabs under Screens/.
/// </summary>
public class Part017Tests : IDisposable
{
	/// <summary>
	/// Each RData names a GameObject prefab in the "Screens" folder.
	/// </summary>
	readonly RData A = Screen("MainScreenA"), B = Screen("MainScreenB"), Popup = Screen("PopupScreen"),
		Widget = Screen("WidgetScreen"), Loading = Screen("LoadingScreen");
	readonly ScreenManager m_Manager;

	public Part017Tests()
	{
		EngineLoop.Reset();
		GameObject lGo = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Screens/ScreenManager"));
		// Keeps the manager alive through the level load in the ChangeLevel test.
		Object.DontDestroyOnLoad(lGo);
		m_Manager = lGo.GetComponent<ScreenManager>();
	}

	public void Dispose() { EngineLoop.Reset(); }

	static RData Screen(string aName) { return new RData("Screens", aName, typeof(GameObject)); }
	ScreenManager.Layer Layer(string aName) { return m_Manager.GetLayerByName(aName); }
	/// <summary>
	/// Input is judged by the enabled flag of the first GraphicRaycaster found under the screen.
	/// </summary>
	static bool HasInput(UIScreen aScreen) { return aScreen.GetComponentInChildren<GraphicRaycaster>().enabled; }
	/// <summary>
	/// Only the first screen camera is compared.
	/// </summary>
	static float Depth(UIScreen aScreen) { return aScreen.m_ScreenCameras[0].depth; }

	[Fact]
	public void F17_Screens_ShowOnLayersByPriority_AndBlockInputAsTheirLayerSays()
	{
		// The int argument orders screens within a layer. B at 0 sorts below A at 5 on Main, so A
		// is the top screen there. The final false leaves the lower screen's cameras enabled.
		m_Manager.ShowScreen(A, null, null, Layer("Main"), 5, false);
		m_Manager.ShowScreen(B, null, null, Layer("Main"), 0, false);
		m_Manager.ShowScreen(Widget, Layer("Widget"));
		EngineLoop.Step(30);
		UIScreen lA = m_Manager.GetScreen(A), lB = m_Manager.GetScreen(B), lWidget = m_Manager.GetScreen(Widget);
		Assert.Equal("0 - Main", lA.transform.parent.name);
		Assert.Equal("1 - Widget", lWidget.transform.parent.name);
		Assert.Same(lA, m_Manager.GetTopScreenOnLayer("Main"));
		// Depth follows layer first and then priority, so B < A on Main and both are below Widget.
		Assert.True(Depth(lB) < Depth(lA) && Depth(lA) < Depth(lWidget));
		Assert.True(HasInput(lA) && HasInput(lWidget));
		Assert.False(HasInput(lB));

		m_Manager.ShowScreen(Popup, Layer("Popup"));
		EngineLoop.Step(30);
		UIScreen lPopup = m_Manager.GetScreen(Popup);
		Assert.True(HasInput(lPopup));
		// A Popup screen takes input away from the screens on the lower layers.
		Assert.False(HasInput(lA) || HasInput(lWidget));

		m_Manager.HideScreen(Popup);
		EngineLoop.Step(30);
		// Assert.False uses the engine object's bool conversion, which is false once the object is
		// destroyed.
		Assert.False(lPopup);
		Assert.True(HasInput(lA) && HasInput(lWidget));
	}

	[Fact]
	public void F17_Screens_PlayIntroAndOutro()
	{
		List<string> lEvents = new List<string>();
		Action<RData, UIScreen> lIn = (r, s) => lEvents.Add(r.name + " in"), lGone = (r, s) => lEvents.Add(r.name + " gone");
		ScreenManager.OnScreenAnimationInDone += lIn;
		ScreenManager.OnScreenDestroyed += lGone;
		try
		{
			m_Manager.ShowScreen(Popup, Layer("Popup"));
			m_Manager.ShowScreen(B, Layer("Main"));
			EngineLoop.Step(20);
			// B's intro is done within 20 frames and Popup's needs 8 more, so the events follow
			// completion order, not call order.
			Assert.Equal(new[] { "MainScreenB in" }, lEvents);
			EngineLoop.Step(8);
			Assert.Equal(new[] { "MainScreenB in", "PopupScreen in" }, lEvents);

			m_Manager.HideScreen(Popup);
			EngineLoop.Step(15);
			// Popup's outro keeps it in the manager for at least 15 frames; it is gone by 23, when
			// the destroyed event has fired.
			Assert.True(m_Manager.ContainsScreen(Popup));
			EngineLoop.Step(8);
			Assert.False(m_Manager.ContainsScreen(Popup));
			Assert.Equal("PopupScreen gone", lEvents[2]);
		}
		finally
		{
			ScreenManager.OnScreenAnimationInDone -= lIn;
			ScreenManager.OnScreenDestroyed -= lGone;
		}
	}

	[Fact]
	public void F17_ChangeScreen_ThroughLoadingScreen_AndBackThroughHistory()
	{
		m_Manager.ChangeScreen(A);
		EngineLoop.Step(5);
		UIScreenLoading lLoading = null;
		Action<UIScreenLoading> lOnLoading = l => lLoading = l;
		ScreenManager.OnLoadingScreenLoaded += lOnLoading;
		try
		{
			// Once a loading screen is set, the next ChangeScreen passes through it. After 5
			// frames it sits on "3 - Loading", knows B as its next screen and A is gone.
			m_Manager.LoadingScreen_SetLoading(Loading);
			m_Manager.ChangeScreen(B);
			EngineLoop.Step(5);
		}
		finally
		{
			ScreenManager.OnLoadingScreenLoaded -= lOnLoading;
		}
		Assert.Equal("3 - Loading", lLoading.transform.parent.name);
		Assert.Equal(B, lLoading.m_NextScreen);
		Assert.Null(m_Manager.GetScreen(A));
		EngineLoop.Step(10);
		// B is still absent 10 frames later, because it is only created after EndLoading.
		Assert.Null(m_Manager.GetScreen(B));

		lLoading.EndLoading();
		EngineLoop.Step(5);
		Assert.False(lLoading);
		Assert.NotNull(m_Manager.GetScreen(B));

		// Going back through the history recreates A and removes B.
		m_Manager.LoadPrevious();
		EngineLoop.Step(30);
		Assert.NotNull(m_Manager.GetScreen(A));
		Assert.Null(m_Manager.GetScreen(B));
	}

	[Fact]
	public void F17_ChangeLevel_LoadsTheLevel_AndBackReturnsToTheScreen()
	{
		List<string> lLevels = new List<string>();
		Action<string> lOnLevel = l => lLevels.Add(l);
		ScreenManager.OnLevelChanged += lOnLevel;
		try
		{
			m_Manager.ChangeScreen(A);
			EngineLoop.Step(5);
			m_Manager.ChangeLevel("Forest");
			EngineLoop.Step(5);
		}
		finally
		{
			ScreenManager.OnLevelChanged -= lOnLevel;
		}
		// OnLevelChanged fires once with the level name, the scene "Forest" becomes active and A
		// leaves the manager.
		Assert.Equal(new[] { "Forest" }, lLevels);
		Assert.Equal("Forest", SceneManager.GetActiveScene().name);
		Assert.False(m_Manager.ContainsScreen(A));

		m_Manager.LoadPrevious();
		EngineLoop.Step(10);
		// LoadPrevious reloads the "Boot" scene and brings A back.
		Assert.Equal("Boot", SceneManager.GetActiveScene().name);
		Assert.True(m_Manager.ContainsScreen(A));
	}

	[Fact]
	public void HideOther_DisablesLowerCameras_UntilTheScreenIsDestroyed()
	{
		m_Manager.ShowScreen(A, Layer("Main"));
		EngineLoop.Step(5);
		// With the final argument true, A's camera is disabled while B is shown, and enabled again
		// once B is hidden and destroyed.
		m_Manager.ShowScreen(B, null, null, Layer("Main"), 1, true);
		EngineLoop.Step(20);
		UIScreen lA = m_Manager.GetScreen(A);
		Assert.False(lA.m_ScreenCameras[0].enabled);
		m_Manager.HideScreen(B);
		EngineLoop.Step(20);
		Assert.True(lA.m_ScreenCameras[0].enabled);
	}

	[Fact]
	public void DestroyedScreen_LeavesTheManager()
	{
		m_Manager.ShowScreen(Popup, Layer("Popup"));
		EngineLoop.Step(30);
		// The screen object is destroyed directly, not through HideScreen; within two frames it is
		// no longer held by the manager.
		Object.Destroy(m_Manager.GetScreen(Popup).gameObject);
		EngineLoop.Step(2);
		Assert.False(m_Manager.ContainsScreen(Popup));
	}

	[Fact]
	public void HideAndShowScreen_GivesTheNewScreenNoInfos()
	{
		List<string> lErrors = new List<string>();
		Application.LogCallback lLog = (m, s, t) => { if (t == LogType.Error) lErrors.Add(m); };
		Application.logMessageReceived += lLog;
		try
		{
			m_Manager.ShowScreen(A, Layer("Main"));
			EngineLoop.Step(5);
			m_Manager.HideAndShowScreen(A, Loading);
			EngineLoop.Step(5);
		}
		finally
		{
			Application.logMessageReceived -= lLog;
		}
		Assert.NotNull(m_Manager.GetScreen(Loading));
		// The swap must not log any error, which is the only sign the test has of the new screen
		// getting no infos.
		Assert.Empty(lErrors);
	}

	[Fact]
	public void ChangeScreen_WithTransitionsDisabled_ShowsNoTransitionScreen()
	{
		// The check runs on every frame because a transition screen that appears only briefly
		// would be missed by one check at the end.
		m_Manager.IsTranstitionEnabled = false;
		m_Manager.ChangeScreenWithTransition(A, Popup);
		bool lTransitionShown = false;
		for (int i = 0; i < 40; i++)
		{
			EngineLoop.Step();
			lTransitionShown |= m_Manager.ContainsScreen(Popup);
		}
		Assert.NotNull(m_Manager.GetScreen(A));
		Assert.False(lTransitionShown);
	}

	[Fact]
	public void LoadPrevious_WithNoHistory_DoesNotBlockLaterChanges()
	{
		// LoadPrevious with an empty history must still leave later screen changes working.
		m_Manager.LoadPrevious();
		EngineLoop.Step(2);
		m_Manager.ChangeScreen(A);
		EngineLoop.Step(5);
		Assert.NotNull(m_Manager.GetScreen(A));
	}
}
