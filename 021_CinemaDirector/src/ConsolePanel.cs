/*
 * Runs typed commands of the form Class.Method(args) by reflection against a scene object of that
 * class, and offers clickable autocomplete for class and method names. Each text change works out
 * the step (Class, Method or Parameter) from where '.' and '(' appear, then rebuilds the
 * suggestion buttons under m_SuggestionParent. Update repeats the step calculation every frame.
 * Execute splits the input, CheckCommand resolves the type and method, converts the string
 * arguments and writes the result or exception into m_Output, and ActivateOutput swaps between the
 * suggestion list and that output. Executed lines go into a history that PreviousCommand and
 * NextCommand walk through.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using BelmeZa;


/// <summary>
/// Description: a simple console
/// </summary>
//--------------------------------------------------------------------------------------------------------//
public class ConsolePanel : CheatSectionPanel
{
	//----------------------------------------------------------------------
	public InputField m_Input = null;

	public GameObject m_ScrollList = null;

	public GameObject m_ScrollListFrame = null;

	public Text m_Output = null;

	public Text m_AutoCompleteStep = null;

	public Transform m_SuggestionParent = null;
	
	public GameObject m_Suggestion = null;

	/// <summary>
	/// Every executed input line, oldest first, including lines that failed.
	/// </summary>
	private List<string> m_LastCommand = new List<string>();
	/// <summary>
	/// A value equal to m_LastCommand.Count means the cursor is past the newest entry, on the line
	/// being typed.
	/// </summary>
	private int m_LastCommandIndex = 0;
	/// <summary>
	/// The unsent line, saved when the user first steps back into history, so it can be restored
	/// when they step forward past the newest entry.
	/// </summary>
	private string m_CurCommand = string.Empty;
	/// <summary>
	/// Allows that save only once per trip into history, so stepping back again does not overwrite
	/// the draft with a history entry.
	/// </summary>
	private bool m_CanSaveCurCommand = false;

	//-----------------------------------//
	private bool m_IgnoreNextValueChange = false;

	private enum AutoCompleteStep
	{
		Class,
		Method,
		Parameter
    }
	private AutoCompleteStep m_CurAutoCompleteStep = AutoCompleteStep.Class;

	/// <summary>
	/// Cache of every MonoBehaviour type seen in the scene so far. Each Class-step refresh adds to
	/// it and nothing removes from it, so classes of destroyed objects stay suggestible.
	/// </summary>
	private List<Type> m_AvailableType = new List<Type>();
	//----------------------------------------------------------------------

	//----------------------------------------------------------------------
	private void Awake()
	{
		// With empty input every cached type matches, so the list starts by showing all known
		// classes.
		UpdateSuggestionList();
	}
	//----------------------------------------------------------------------
	private void Update()
	{
		// The step is worked out again from the text every frame, which overrides any step set by
		// NextAutoCompleteStep by the next frame.
		UpdateAutoCompleteStep();
		m_AutoCompleteStep.text = m_CurAutoCompleteStep.ToString();
	}
	//----------------------------------------------------------------------
	public void OnValueChanged()
	{
		// A pending ignore flag swallows exactly one change event and is then cleared.
		if (m_IgnoreNextValueChange)
        {
			m_IgnoreNextValueChange = false;
			return;
        }

		UpdateAutoCompleteStep();
		UpdateSuggestionList();

		// Typing hides the last result and shows the suggestions again.
		ActivateOutput(false);
	}
	//----------------------------------------------------------------------
	public void Execute()
	{
		string[] parameters;

		// "Foo.Bar(1,2)" splits into "Foo", "Bar" and "1,2)". Empty pieces are dropped, so
		// "Foo.Bar()" still gives three pieces, the last being ")".
		string[] classStep = m_Input.text.Split(new char[] { '.', '(' }, StringSplitOptions.RemoveEmptyEntries);
		// Input that yields more than three pieces, such as a dotted class name or a decimal
		// argument, matches no case. No command runs, but the previous output is still shown.
		switch (classStep.Length)
		{
			case 0 :
				{
					CheckCommand(null, null, null);
                }
				break;

			case 1 :
				{
					CheckCommand(classStep[0], null, null);
                }
				break;

			case 2 :
				{
					CheckCommand(classStep[0], classStep[1], null);
				}
				break;

			case 3 :
				{
					// "1,2)" gives ["1","2"], and ")" gives an empty array rather than null, so a
					// call with empty brackets fills every parameter from its default.
					parameters = classStep[2].Split(new char[] { ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
					CheckCommand(classStep[0], classStep[1], parameters);
				}
				break;
		}

		// The output panel is shown even when the command failed, so the error text is visible.
		ActivateOutput(true);
	}
	//----------------------------------------------------------------------
	private void ActivateOutput(bool aActivate)
	{
		m_ScrollListFrame.SetActive(!aActivate);
		m_ScrollList.SetActive(!aActivate);
		m_Output.gameObject.SetActive(aActivate);
	}
	//----------------------------------------------------------------------
	void CheckCommand(string aClass, string aMethod, string[] aParameters)
	{
		try
		{
			// History is recorded before the type is resolved, so bad commands can be recalled and
			// edited. The cursor moves to the end.
			m_LastCommand.Add(m_Input.text);
			m_LastCommandIndex = m_LastCommand.Count;
			m_CanSaveCurCommand = true;

			// A null class name, as in the zero-piece case, throws here and the catch below prints
			// the exception.
			Type MyType = Type.GetType(aClass);
			if (MyType == null)
				m_Output.text = "Class " + aClass + " does not exist";
			else
			{
				// The first loaded object of that type is the call target. Static methods ignore
				// it. If none exists, an instance call fails in Invoke and is reported by the
				// catch.
				System.Object type = UnityEngine.Object.FindObjectOfType(MyType);

				// A null method name, or a name with several public overloads, throws here and is
				// reported by the catch.
				MethodInfo MyMethod = MyType.GetMethod(aMethod, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public);

				if (MyMethod == null)
					m_Output.text = "Method " + aMethod + " of class " + aClass + " does not exist";
				else
				{
					List<System.Object> paramList = new List<System.Object>();
					ParameterInfo[] parameters = MyMethod.GetParameters();

					// aParameters is null only when the input had no '(' part. The method is then
					// invoked with no arguments.
					if (aParameters != null)
					{
						// Only the declared parameters are filled: extra typed arguments are
						// ignored, and missing trailing ones take the parameter's DefaultValue.
						for (int i = 0; i < parameters.Length; i++)
						{
							if (i < aParameters.Length)
							{
								if (aParameters[i].Contains("Vector3"))
								{
									string[] tmp = aParameters[i].Split(new char[] { '(' }, StringSplitOptions.RemoveEmptyEntries);
									tmp = tmp[1].Split(new char[] { ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
									paramList.Add(new Vector3(float.Parse(tmp[0]), float.Parse(tmp[1]), float.Parse(tmp[2])));
								}
								else
								{
									try
									{
										// "5" for an Int32 parameter becomes 5. If conversion
										// fails, the raw string is passed and Invoke reports any
										// type mismatch.
										paramList.Add(Convert.ChangeType(aParameters[i], parameters[i].ParameterType));
									}
									catch
									{
										paramList.Add(Convert.ChangeType(aParameters[i], TypeCode.String));
									}
								}
							}
							else
								paramList.Add(parameters[i].DefaultValue);
						}
					}

					// The target is the scene object found above. Exceptions thrown inside the
					// called method also end up in the catch.
					System.Object ret = MyMethod.Invoke(type, paramList.ToArray());
					if (ret != null)
						m_Output.text = ret.ToString();
					else
						m_Output.text = "Call succeeded with no return value";
				}
			}
		}
		catch (Exception e)
		{
			// The full exception text, including its stack trace, replaces the output.
			m_Output.text = e.ToString();
		}
	}
	//----------------------------------------------------------------------
	private void UpdateSuggestionList()
	{
		// Old suggestion buttons are removed first, so each refresh shows only current matches.
		ClearSuggestion();

		switch (m_CurAutoCompleteStep)
		{
			case AutoCompleteStep.Class :
				{
					MonoBehaviour[] gos = FindObjectsOfType<MonoBehaviour>();
					for (int i = 0; i < gos.Length; i++)
					{
						Type type = gos[i].GetType();

						if (m_AvailableType.Contains(type))
							continue;

						m_AvailableType.Add(type);
					}

					for (int i = 0; i < m_AvailableType.Count; i++)
					{
						string type = m_AvailableType[i].ToString();

						// Matching is a case-insensitive substring test on the whole input against
						// the full type name, namespace included.
						if (type.ToLower().Contains(m_Input.text.ToLower()))
							AddSuggestion(type.ToString());
					}

					UpdateTextColor();
                }
				break;

			case AutoCompleteStep.Method :
				{
					// "Foo.Ba" splits at the last '.' into class "Foo" and method filter "Ba".
					int point = m_Input.text.LastIndexOf('.');
					if (point == -1)
						return;

					string className = m_Input.text.Substring(0, point);
					string methodName = m_Input.text.Substring(point);
					methodName = methodName.Remove(0, 1);

					// Class text that matches no cached type turns the input red and leaves the
					// list empty.
					Type curClass = FindAvailableType(className);
					if (curClass == null)
					{
						UpdateTextColor();
						return;
					}

					MethodInfo[] methods = curClass.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public);

					string methodComplete = string.Empty;
					// Once '(' is typed, only the text after the first '(' filters the methods,
					// which matches against the parameter part of the signature.
					if (methodName.Contains("("))
					{
						string[] tmp = methodName.Split('(');
						if (tmp.Length > 1)
							methodComplete = tmp[1];
					}
					else
						methodComplete = methodName;

					for (int i = 0; i < methods.Length; i++)
					{
						// MethodInfo.ToString gives a form like "Void Bar(Int32)". The suggestion
						// drops everything up to the first space, leaving "Bar(Int32)".
						methodName = methods[i].ToString();
						
						if (methodName.ToLower().Contains(methodComplete.ToLower()))
						{
							// Removing the [T] on methods who need it for compiling (cannot serialize unity's GameObject[T] for example)
							if (methodName.Contains("[T]"))
								continue;
							// -------------------------------

							AddSuggestion(methodName.Substring(methodName.IndexOf(' ') + 1));
						}
					}

					UpdateTextColor();
                }
				break;

			case AutoCompleteStep.Parameter :
				{
					int point = m_Input.text.LastIndexOf('(');
					if (point == -1)
						return;
				}
				break;
        }
	}
	//----------------------------------------------------------------------
	private void UpdateTextColor()
	{
		// Red text tells the user that nothing in the scene matches what they typed.
		if (m_SuggestionParent.childCount == 0)
			m_Input.textComponent.color = Color.red;
		else
			m_Input.textComponent.color = Color.white;
	}
	//----------------------------------------------------------------------
	public void UpdateAutoCompleteStep()
	{
		// "Foo" gives Class, "Foo.Ba" gives Method and "Foo.Bar(" gives Parameter. The '(' check
		// looks anywhere in the text, not only after the last '.'.
		int dotIndex = m_Input.text.LastIndexOf('.');
		if (dotIndex < 0)
		{
			m_CurAutoCompleteStep = AutoCompleteStep.Class;
			return;
		}

		int bracketIndex = m_Input.text.IndexOf('(');
		if (bracketIndex < 0)
		{
			m_CurAutoCompleteStep = AutoCompleteStep.Method;
			return;
		}

		m_CurAutoCompleteStep = AutoCompleteStep.Parameter;
	}
	//----------------------------------------------------------------------
	public void NextAutoCompleteStep()
	{
		// Enum arithmetic that is clamped at Parameter, so calling it repeatedly stays on the last
		// step.
		m_CurAutoCompleteStep = m_CurAutoCompleteStep + 1;
		m_CurAutoCompleteStep = (AutoCompleteStep)Mathf.Min((int)m_CurAutoCompleteStep, (int)AutoCompleteStep.Parameter);

		UpdateSuggestionList();
	}
	//----------------------------------------------------------------------
	private void AddSuggestion(string aSuggestion)
	{
		// The template may be inactive, so each clone is switched on before it is parented.
		GameObject suggestion = Instantiate(m_Suggestion) as GameObject;
		suggestion.SetActive(true);
		suggestion.transform.SetParent(m_SuggestionParent);
		// Parenting keeps world scale by default, so the local scale is reset for the button to
		// show at its designed size.
		suggestion.transform.localScale = new Vector3(1, 1, 1);
		suggestion.GetComponentInChildren<Text>().text = aSuggestion;
	}
	//----------------------------------------------------------------------
	public void OnSuggestionClick(GameObject aGameObject)
	{
		// A class pick appends '.', which moves the step to Method. A method pick replaces the
		// text after the last '.' with a signature containing '(', which moves it to Parameter. In
		// the Parameter step a click only refreshes the step.
		switch (m_CurAutoCompleteStep)
		{
			case AutoCompleteStep.Class :
				{
					m_Input.text = aGameObject.GetComponentInChildren<Text>().text + ".";
				}
				break;

			case AutoCompleteStep.Method :
				{
					m_Input.text = m_Input.text.Substring(0, m_Input.text.LastIndexOf(".")) + "." + aGameObject.GetComponentInChildren<Text>().text;
				}
				break;
		}

		UpdateAutoCompleteStep();
	}
	//----------------------------------------------------------------------
	private void ClearSuggestion()
	{
		// DestroyImmediate, going backwards, drops childCount at once, so UpdateTextColor later in
		// the same refresh counts only the new buttons.
		for (int i = m_SuggestionParent.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(m_SuggestionParent.GetChild(i).gameObject);
		}
	}
	//----------------------------------------------------------------------
	public void NextCommand()
	{
		// Nothing to do with an empty history or when already on the draft line.
		if (m_LastCommand.Count <= 0 || m_LastCommandIndex == m_LastCommand.Count)
			return;

		string curCommand = string.Empty;

		++m_LastCommandIndex;
		m_LastCommandIndex = Mathf.Clamp(m_LastCommandIndex, 0, m_LastCommand.Count);
		// Stepping past the newest entry restores the saved draft and allows it to be saved again
		// next time.
		if (m_LastCommandIndex == m_LastCommand.Count)
		{
			curCommand = m_CurCommand;
			m_CanSaveCurCommand = true;
        }
		else
			curCommand = m_LastCommand[m_LastCommandIndex];

		m_Input.text = curCommand;
    }
	//----------------------------------------------------------------------
	public void PreviousCommand()
	{
		if (m_LastCommand.Count <= 0)
			return;

		// With history ["a","b"] the cursor starts at 2. Previous saves the draft and shows "b",
		// the next Previous shows "a", and further calls stay on "a".
		if (m_CanSaveCurCommand && m_LastCommandIndex == m_LastCommand.Count)
		{
			m_CurCommand = m_Input.text;
			m_CanSaveCurCommand = false;
		}

		--m_LastCommandIndex;
		m_LastCommandIndex = Mathf.Max(m_LastCommandIndex, 0);
		m_Input.text = m_LastCommand[m_LastCommandIndex];
	}
	//----------------------------------------------------------------------
	Type FindAvailableType(string aType)
	{
		// Returns the first cached type whose full name contains the text, compared
		// case-sensitively, so a short fragment can resolve to an earlier type in cache order.
		for (int i = 0; i < m_AvailableType.Count; i++)
		{
			string classType = m_AvailableType[i].ToString();
			if (!classType.Contains(aType))
				continue;

			return m_AvailableType[i];
        }

		return null;
    }
	//----------------------------------------------------------------------
}
