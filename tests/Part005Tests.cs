/*
 * Builds a cheat manager over this test assembly's `Cheats` class and drives it through simulated
 * frames and key presses. It checks three things: a shortcut runs a cheat, the cheat screen pages
 * list and run the visible cheats, and a shortcut passes a cheat's default arguments. `Manager`
 * must run before any `Press` call, because it creates the screen objects and steps one frame so
 * the manager can start. `s_Gold` and the engine loop are static, so each test resets them in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Part005Tests : IDisposable
{
	// The game brings its own manager; this one scans the cheats below.
	public class TestCheatManager : AbstractCheatManager
	{
		/// <summary>
		/// Only this assembly is scanned, so the cheat pages hold exactly the cheats declared in
		/// `Cheats`.
		/// </summary>
		protected override List<Assembly> Assemblies { get { return new List<Assembly> { typeof(Part005Tests).Assembly }; } }
	}

	public static class Cheats
	{
		/// <summary>
		/// Static, so it keeps its value across tests unless the constructor resets it.
		/// </summary>
		public static int s_Gold;
		[CheatKeyCode("Game", "Add gold", KeyCode.G)] public static void AddGold() { s_Gold += 10; }
		/// <summary>
		/// The object array holds the arguments the shortcut passes, so pressing H multiplies by 5.
		/// </summary>
		[CheatKeyCode("Game", "Multiply gold", KeyCode.H, new object[] { 5 })] public static void MultiplyGold(int aFactor) { s_Gold *= aFactor; }
		[Cheat("Game", "Set gold")] public static void SetGold(int aAmount) { s_Gold = aAmount; }
		[Cheat("Debug", "God mode")] public static bool GodMode { get; set; }
		[Cheat("Hidden", "Never")] public static void Never() { }
		/// <summary>
		/// The test expects neither page it reads to list `Never` from this category, and this
		/// method returns false.
		/// </summary>
		[CheatCategory("Hidden")] public static bool ShowHidden() { return false; }
	}

	readonly List<string> m_Errors = new List<string>();
	readonly Application.LogCallback m_Callback;

	public Part005Tests()
	{
		EngineLoop.Reset();
		Cheats.s_Gold = 0;
		// Only `Exception` entries are collected, so `Assert.Empty(m_Errors)` fails only if a
		// cheat or the screen threw.
		m_Callback = (message, stack, type) => { if (type == LogType.Exception) m_Errors.Add(message); };
		Application.logMessageReceived += m_Callback;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= m_Callback;
		EngineLoop.Reset();
	}

	static TestCheatManager Manager()
	{
		var lScreen = new GameObject("CheatScreen");
		lScreen.AddComponent<DisplayUGui>().m_CheatConsolePlatformSettings = new List<DisplayUGui.CheatConsolePlatformSettings>();
		lScreen.AddComponent<CheatControllerInput>();
		var lManager = new GameObject("Cheats").AddComponent<TestCheatManager>();
		lManager.m_Screen = lScreen;
		// The shortcut has to be active from start for the first `Press` to run `AddGold`.
		lManager.m_ShortCutOnStart = true;
		// One frame lets the new components start before the test sends any input.
		EngineLoop.Step();
		return lManager;
	}

	/// <summary>
	/// The keys are held for one frame and released on the next, so the down and up states fall on
	/// separate frames.
	/// </summary>
	static void Press(params KeyCode[] aKeys)
	{
		foreach (KeyCode k in aKeys) Input.SetKey(k, true);
		EngineLoop.Step();
		foreach (KeyCode k in aKeys) Input.SetKey(k, false);
		EngineLoop.Step();
	}

	static string Title(CheatLineDisplayUGui aLine) { return aLine.m_Parent.transform.Find("Title").GetComponent<Text>().text; }

	[Fact]
	public void CheatsAreFoundRunByShortcutAndListedAndRunOnTheCheatScreen()
	{
		TestCheatManager lManager = Manager();
		// Shift, A and the cheat's key G run `AddGold` once, so gold goes from 0 to 10.
		Press(KeyCode.LeftShift, KeyCode.A, KeyCode.G);
		Assert.Equal(10, Cheats.s_Gold);

		lManager.ShowCheats();
		// `ShowCheats` creates a second `DisplayUGui`, so `Single` finds the one not named
		// "CheatScreen" and fails if there are more.
		DisplayUGui lDisplay = UnityEngine.Object.FindObjectsOfType<DisplayUGui>().Single(d => d.name != "CheatScreen");
		Assert.Equal(new[] { "God mode" }, Enumerable.Range(0, lDisplay.GetCheatLineDisplayCount()).Select(i => Title(lDisplay.GetCheatLineDisplay(i))));
		CheatLineDisplayUGui lGodMode = lDisplay.GetCheatLineDisplay(0);
		lGodMode.m_Parent.transform.Find("Toggle").GetComponent<Toggle>().isOn = true;
		lGodMode.m_OkButton.onClick.Invoke();
		Assert.True(Cheats.GodMode);

		// Right arrow moves to the next page, which holds the "Game" cheats.
		Press(KeyCode.RightArrow);
		List<string> lTitles = Enumerable.Range(0, lDisplay.GetCheatLineDisplayCount()).Select(i => Title(lDisplay.GetCheatLineDisplay(i))).ToList();
		// The titles are sorted because only their set is checked, not their order; the shortcut
		// key appears in brackets, and "aAmount (Int32)" is the parameter line of `SetGold`.
		Assert.Equal(new[] { "Add gold [G]", "Multiply gold [H]", "Set gold", "aAmount (Int32)" }, lTitles.OrderBy(t => t, StringComparer.Ordinal));
		int lSetGold = lTitles.IndexOf("Set gold");
		// The parameter line sits right after its cheat's line, hence `lSetGold + 1`.
		lDisplay.GetCheatLineDisplay(lSetGold + 1).m_Parent.transform.Find("Value").GetComponent<InputField>().text = "42";
		// One down press per line above "Set gold" moves the selection onto it, and Return then
		// runs it with 42.
		for (int i = 0; i < lSetGold; i++) Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Assert.Equal(42, Cheats.s_Gold);
		// `AddGold` adds 10 to 42, giving 52.
		lDisplay.GetCheatLineDisplay(lTitles.IndexOf("Add gold [G]")).m_OkButton.onClick.Invoke();
		Assert.Equal(52, Cheats.s_Gold);

		lManager.HideCheats();
		EngineLoop.Step();
		// Unity's overloaded `==` reports a destroyed object as null once the frame after
		// `HideCheats` has run.
		Assert.True(lDisplay == null);
		Assert.Empty(m_Errors);
	}

	[Fact]
	public void ShortcutPassesTheCheatsDefaultArguments()
	{
		Manager();
		Cheats.s_Gold = 3;
		Press(KeyCode.LeftShift, KeyCode.A, KeyCode.H);
		// The default argument 5 multiplies 3 into 15.
		Assert.Equal(15, Cheats.s_Gold);
		Assert.Empty(m_Errors);
	}
}
