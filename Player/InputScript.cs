// The Player's input script (--input FILE), one step a line, given to the engine's input as a player would give it:
// tap PATH, hold PATH SECONDS, drag PATH DX DY, key KEYCODE, wait NAME [FRAMES], frames N. PATH matches the end of an
// active object's hierarchy path (PATH#N: the one that is its parent's child N); a UI object is pressed at the centre
// of its rect, a 3D object where Camera.main shows it. A first line `save FILE` names the save the script starts from
// (relative to the script).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public static class InputScript
{
	/// <summary>
	/// Frames a wait runs at most when the step gives no count.
	/// </summary>
	private const int WAIT_FRAMES = 1500;
	/// <summary>
	/// Frames a drag moves over.
	/// </summary>
	private const int DRAG_FRAMES = 10;
	/// <summary>
	/// Why a press finds nothing to press.
	/// </summary>
	private const string NONE_AT_PATH = "no active object at that path";
	/// <summary>
	/// Frames between two taps of a tapwhile.
	/// </summary>
	private const int TAP_WHILE_FRAMES = 200;

	/// <summary>
	/// The save the script names on its first line, or null.
	/// </summary>
	public static string GetSave(string aScript)
	{
		string[] vWords = Words(File.ReadLines(aScript).FirstOrDefault() ?? "");
		return vWords.Length == 2 && vWords[0] == "save" ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(aScript)), vWords[1]) : null;
	}

	/// <summary>
	/// Runs the steps in order; returns why the first failing step failed, or null when all are done.
	/// </summary>
	public static string Run(string aScript)
	{
		foreach (string vLine in File.ReadAllLines(aScript))
		{
			string[] vWords = Words(vLine);
			if (vWords.Length == 0 || vWords[0] == "save")
			{
				continue;
			}
			Console.WriteLine("Player: " + string.Join(" ", vWords));
			string vError = RunStep(vWords);
			if (vError != null)
			{
				return string.Join(" ", vWords) + ": " + vError;
			}
		}
		return null;
	}

	private static float Number(string aWord)
	{
		return float.Parse(aWord, CultureInfo.InvariantCulture);
	}

	private static string[] Words(string aLine)
	{
		return aLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// The words after the step's name less the last aAfter, as one path (a name may hold spaces).
	/// </summary>
	private static string Join(string[] aWords, int aAfter)
	{
		return string.Join(" ", aWords.Skip(1).Take(aWords.Length - 1 - aAfter));
	}

	/// <summary>
	/// The step's path and its frame count: its last word when that is a number (the path then stops before it), else WAIT_FRAMES.
	/// </summary>
	private static string CountedPath(string[] aWords, out int aFrames)
	{
		int vFrames = 0;
		bool vCounted = aWords.Length > 2 && int.TryParse(aWords[aWords.Length - 1], out vFrames);
		aFrames = vCounted ? vFrames : WAIT_FRAMES;
		return Join(aWords, vCounted ? 1 : 0);
	}

	private static string RunStep(string[] aWords)
	{
		int vCount = aWords.Length;
		switch (aWords[0])
		{
			case "tap":
				return Press(Join(aWords, 0), 0, Vector2.zero);
			case "hold":
				return vCount < 3 ? "hold PATH SECONDS" : Press(Join(aWords, 1), Mathf.Max(1, Mathf.RoundToInt(Number(aWords[vCount - 1]) / Time.unscaledDeltaTime)), Vector2.zero);
			case "drag":
				return vCount < 4 ? "drag PATH DX DY" : Press(Join(aWords, 2), DRAG_FRAMES, new Vector2(Number(aWords[vCount - 2]), Number(aWords[vCount - 1])));
			case "key":
				KeyCode vKey;
				if (vCount != 2 || !Enum.TryParse(aWords[1], true, out vKey))
				{
					return "no such key";
				}
				Input.SetKey(vKey, true);
				EngineLoop.Step();
				Input.SetKey(vKey, false);
				EngineLoop.Step();
				return null;
			case "wait":
				int vFrames;
				string vName = CountedPath(aWords, out vFrames);
				for (int i = 0; i < vFrames && !Object.FindObjectsOfType<GameObject>().Any(g => g.name == vName); i++)
				{
					EngineLoop.Step();
				}
				return Object.FindObjectsOfType<GameObject>().Any(g => g.name == vName) ? null : string.Format("no active object named {0} after {1} frames", vName, vFrames);
			case "frames":
				EngineLoop.Step(int.Parse(aWords[1]));
				return null;
			case "tapwhile":
				int vMost;
				string vPath = CountedPath(aWords, out vMost);
				for (int i = 0; i < vMost; i += TAP_WHILE_FRAMES)
				{
					string vPressed = Press(vPath, 0, Vector2.zero);
					if (vPressed != null)
					{
						return vPressed == NONE_AT_PATH ? null : vPressed;
					}
					EngineLoop.Step(TAP_WHILE_FRAMES);
				}
				return string.Format("an object at {0} still there after {1} frames", vPath, vMost);
		}
		return "unknown step";
	}

	/// <summary>
	/// Presses the left button on the object, holds it aFrames frames while moving by aMove, then releases it.
	/// </summary>
	private static string Press(string aPath, int aFrames, Vector2 aMove)
	{
		// PATH#N: of several objects at that path, the one that is its parent's child N (from 0).
		int vHash = aPath.LastIndexOf('#'), vChild;
		if (vHash > 0 && int.TryParse(aPath.Substring(vHash + 1), out vChild))
		{
			aPath = aPath.Substring(0, vHash);
		}
		else
		{
			vChild = -1;
		}
		GameObject vTarget = Object.FindObjectsOfType<GameObject>().LastOrDefault(g => (g.name == aPath || GetPath(g).EndsWith("/" + aPath)) && (vChild < 0 || g.transform.parent != null && g.transform.parent.childCount > vChild && g.transform.parent.GetChild(vChild) == g.transform));
		if (vTarget == null)
		{
			return NONE_AT_PATH;
		}
		Vector2 vPoint;
		string vError = GetScreenPoint(vTarget, out vPoint);
		if (vError != null)
		{
			return vError;
		}
		Console.WriteLine(string.Format("Player: pressing {0} at ({1:0}, {2:0})", GetPath(vTarget), vPoint.x, vPoint.y));
		Input.SetMousePosition(vPoint);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		for (int i = 1; i <= aFrames; i++)
		{
			Input.SetMousePosition(vPoint + aMove * ((float)i / aFrames));
			EngineLoop.Step();
		}
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
		return null;
	}

	/// <summary>
	/// The centre of a UI object's rect on the screen, which the front-most raycast hit there must be or be inside;
	/// for another object, where the main camera shows it.
	/// </summary>
	private static string GetScreenPoint(GameObject aTarget, out Vector2 aPoint)
	{
		RectTransform vRect = aTarget.transform as RectTransform;
		Canvas vCanvas = aTarget.GetComponentsInParent<Canvas>().LastOrDefault();
		if (vRect == null || vCanvas == null)
		{
			aPoint = Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(aTarget.transform.position) : Vector2.zero;
			return Camera.main != null ? null : "no main camera shows it";
		}
		Vector3[] vCorners = new Vector3[4];
		vRect.GetWorldCorners(vCorners);
		aPoint = RectTransformUtility.WorldToScreenPoint(vCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : vCanvas.worldCamera, (vCorners[0] + vCorners[2]) * 0.5f);
		if (EventSystem.current == null)
		{
			return "no EventSystem";
		}
		List<RaycastResult> vHits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = aPoint }, vHits);
		if (vHits.Count == 0 || !vHits[0].gameObject.transform.IsChildOf(aTarget.transform))
		{
			return string.Format("the front-most object at ({0:0}, {1:0}) is {2}", aPoint.x, aPoint.y, vHits.Count == 0 ? "nothing" : GetPath(vHits[0].gameObject));
		}
		return null;
	}

	private static string GetPath(GameObject aObject)
	{
		string vPath = aObject.name;
		for (Transform t = aObject.transform.parent; t != null; t = t.parent)
		{
			vPath = t.name + "/" + vPath;
		}
		return vPath;
	}
}
