using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part008Tests : IDisposable
{
	public Part008Tests()
	{
		EngineLoop.Reset();
		ConsolePlusMsgListener.ClearHistory();
	}

	public void Dispose() { EngineLoop.Reset(); }

	/// <summary>
	/// Reads a private instance field by name. A renamed field makes the test fail with an
	/// exception rather than an assertion.
	/// </summary>
	static T Field<T>(object aOwner, string aName)
	{
		return (T)aOwner.GetType().GetField(aName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aOwner);
	}

	[Fact]
	public void LoggedLinesReachHistoryConsoleAndErrorsTheAlert()
	{
		ConsolePlusScreen.ActivateDebuggerDevice(true, true);
		Debug.Log("hello console");
		Debug.LogError("boom");

		ConsolePlusEvent[] lHistory = ConsolePlusMsgListener.GetHistory().ToArray();
		Assert.Equal(new[] { "hello console", "boom" }, lHistory.Select(e => e.RenderedMessage));
		Assert.Equal(new[] { LevelIndices.Debug, LevelIndices.Error }, lHistory.Select(e => e.LevelIndex).ToArray());
		Assert.Equal("Part008Tests", lHistory[1].LocationInformation.ClassName);
		Assert.Equal("LoggedLinesReachHistoryConsoleAndErrorsTheAlert", lHistory[1].LocationInformation.MethodName);

		ConsolePlusScreen lScreen = MonoSingleton<ConsolePlusScreen>.Instance;
		// OnGUI is called before the queue is read. Both history lines are expected there, and the
		// error line is marked red.
		lScreen.OnGUI();
		string[] lLines = Field<Queue<string>>(lScreen, "m_Logs").ToArray();
		Assert.Equal(2, lLines.Length);
		Assert.StartsWith("<color=red>[x]</color> ", lLines[1]);
		Assert.EndsWith("ERROR Unity \nboom", lLines[1].Replace("\r", ""));

		ConsolePlusScreen.ActivateDebuggerDevice(false);
		ConsolePlusAlert.ActivateAlertError(true, true);
		ConsolePlusAlert lAlert = MonoSingleton<ConsolePlusAlert>.Instance;
		Debug.LogWarning("not an alert");
		Debug.LogError("second");
		// After one step, the alert's first entry is the earlier "boom" from the history, with its
		// caller. The warning is left out, so there are two entries.
		EngineLoop.Step();
		List<string> lAlerts = Field<List<string>>(lAlert, "mLogs");
		Assert.Equal(2, lAlerts.Count);
		Assert.StartsWith("boom\n\tPart008Tests.LoggedLinesReachHistoryConsoleAndErrorsTheAlert (", lAlerts[0].Replace("\r", ""));
		Assert.Equal(0, Field<int>(lAlert, "m_CurrentLogDisplay"));
		lAlert.SendMessage("OnGUI");
	}

	[Fact]
	public void LongMessagesAreCroppedIntoPiecesOfAtMostTheMaximum()
	{
		List<string> lPieces = LogMessageUtils.Crop(new string('a', 20000));
		// 20000 characters give two pieces, so the maximum is at least 10000 and below 20000.
		Assert.Equal(2, lPieces.Count);
		Assert.StartsWith(new string('a', LogMessageUtils.mMaxLengthMessage) + "\nThis message was too long", lPieces[0]);
		Assert.StartsWith(new string('a', 20000 - LogMessageUtils.mMaxLengthMessage) + "\n", lPieces[1]);
	}

	// A logged message is written as it is, braces and all, not read as a format.
	[Fact]
	public void LoggedMessageWithBracesIsWrittenAsItIs()
	{
		var lSeen = new List<string>();
		Application.LogCallback lLog = (aCondition, aStackTrace, aType) => lSeen.Add(aCondition);
		Application.logMessageReceived += lLog;
		try
		{
			LogMessageUtils.CropAndLog("{\"id\":1}", Debug.unityLogger.logHandler, LogType.Log);
		}
		finally
		{
			Application.logMessageReceived -= lLog;
		}
		Assert.Equal(new[] { "{\"id\":1}" }, lSeen);
	}
}
