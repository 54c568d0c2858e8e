/*
 * Debug screen that builds a grid of buttons, one per enemy type, each labelled with the character
 * class name and a keyboard shortcut, and spawns the chosen enemy. Start clones the child named
 * "Button" for enemy values 1–48 and 100–101. Setting m_RefreshButton destroys those buttons and
 * rebuilds them for values 1–150 on the next Update. A spawned enemy is placed at the current
 * combat zone's center, or at the controlled knight when there is no zone. Closing resets
 * timeScale to 1 and resumes combat if a CombatManager exists.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.Extension.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class DebugSpawnMonster : UIScreen
{
	public bool m_RefreshButton;

	public int m_RowCount = 8;

	public float m_ButtonWidth = 300f;

	public float m_ButtonHeight = 150f;

	private GameObject m_ButtonBase;

	private int m_ButtonCount;

	private int m_Row;

	private KeyCode m_KeyboardShortcut = KeyCode.A;

	private List<GameObject> m_Buttons = new List<GameObject>();

	private void Start()
	{
		m_ButtonBase = transform.FindChild("Button").gameObject;
		for (int i = 1; i < 49; i++)
		{
			AddButton((EEnemy)i);
		}
		for (int j = 100; j < 102; j++)
		{
			AddButton((EEnemy)j);
		}
	}

	protected void OnDestroy()
	{
		Time.timeScale = 1f;
		if (MonoSingleton<CombatManager>.IsInstantiated)
		{
			MonoSingleton<CombatManager>.Instance.OnGameResumed();
		}
		base.OnDestroy();
	}

	public void UnpauseGame()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		}
		if (m_RefreshButton)
		{
			// Resets the counters so the rebuilt grid starts at the same origin with shortcut A
			// again.
			m_ButtonCount = 0;
			m_KeyboardShortcut = KeyCode.A;
			for (int i = 0; i < m_Buttons.Count; i++)
			{
				m_Buttons[i].Destroy();
			}
			m_Buttons.Clear();
			for (int j = 1; j < 151; j++)
			{
				AddButton((EEnemy)j);
			}
			m_RefreshButton = false;
		}
	}

	public void OnMonsterClick(PointerEventData aEvent)
	{
	}

	private void AddButton(EEnemy aType)
	{
		m_ButtonCount++;
		// The column is floor(count / rowCount) and the row offset is count % rowCount. The count
		// goes up before use, so with 8 rows and a 300x150 button size, button 1 sits at (0, -150)
		// and button 9 at (300, -150).
		m_Row = (int)Math.Floor(m_ButtonCount / (float)m_RowCount);
		GameObject buttonObject = UnityEngine.Object.Instantiate(m_ButtonBase);
		m_Buttons.Add(buttonObject);
		buttonObject.transform.SetParent(m_ButtonBase.transform.parent);
		buttonObject.transform.localScale = Vector3.one;
		buttonObject.GetComponentInChildren<TextMeshProUGUI>().text = (EEnemyMap.GetValue(aType).target as CharacterData).m_CharacterClassName + " (" + m_KeyboardShortcut.ToString() + ")";
		buttonObject.transform.localPosition = m_ButtonBase.transform.localPosition + new Vector3(m_Row * m_ButtonWidth, (m_ButtonCount % m_RowCount) * (0f - m_ButtonHeight), 0f);
		DebugSpawnMonsterButton button = buttonObject.GetComponent<DebugSpawnMonsterButton>();
		button.m_Enemy = aType;
		// Shortcuts run A..Z, then from Keypad0 upward until KeypadEquals. After that, every
		// further button gets no shortcut.
		if (m_KeyboardShortcut != KeyCode.KeypadEquals)
		{
			button.m_KeyboardShortCut = m_KeyboardShortcut;
			m_KeyboardShortcut++;
		}
		else
		{
			button.m_KeyboardShortCut = KeyCode.None;
		}
		// After Z the counter wraps to the keypad range instead of running into the keys that
		// follow Z.
		if (m_KeyboardShortcut == KeyCode.Z + 1)
		{
			m_KeyboardShortcut = KeyCode.Keypad0;
		}
	}

	public void SpawnMonster(EEnemy aEnemy)
	{
		KnightController controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		Vector3 position = controlledKnight.transform.position;
		// Spawns at the active combat zone's center when one exists, and at the controlled knight
		// otherwise.
		if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone() != null)
		{
			position = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
		}
		MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemy, position, null, EPowerColor.NONE, true, true, true, false);
	}
}
