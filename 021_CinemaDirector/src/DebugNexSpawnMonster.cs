/*
 * Debug screen that builds one button per enemy type from a template child, in columns of five,
 * each with a keyboard shortcut. SpawnMonster creates the chosen enemy at the current combat
 * zone's center, or at the controlled knight when there is no zone. Escape or UnpauseGame hides
 * the screen. On destroy it resets the time scale and resumes combat if a CombatManager exists.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using BelmeZa;

public class DebugNexSpawnMonster : UIScreen
{
    private GameObject m_ButtonBase = null;
    private int m_ButtonCount = 0;
    private int m_Row = 0;
    private KeyCode m_KeyboardShortcut = KeyCode.A;
    
	void Start ()
    {
        // Template button; each copy is parented next to it and offset from its local position.
        m_ButtonBase = transform.FindChild("Button").gameObject;

        // Starts at 1, so enum value 0 gets no button; COUNT is the count and also gets none.
        for (int i = 1; i < (int)EEnemy.COUNT; ++i)
        {
            this.AddButton((EEnemy)i);
        }
    }
    
    protected override void OnDestroy()
    {
        // Time scale goes back to normal speed whatever value it had while this screen was open.
        Time.timeScale = 1.0f;
        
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

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
    }
    
    public void OnMonsterClick(PointerEventData aEvent)
    {

    }

    private void AddButton(EEnemy aType)
    {
        ++m_ButtonCount;
        // Count 1 to 4 gives row 0, count 5 to 9 gives row 1, and so on.
        m_Row = (int)System.Math.Floor((double)m_ButtonCount / 5);

        GameObject buttonObject = Instantiate(this.m_ButtonBase);
        buttonObject.transform.SetParent(this.m_ButtonBase.transform.parent);
        buttonObject.transform.localScale = Vector3.one;

        TextMeshProUGUI buttonText = buttonObject.GetComponentInChildren<TextMeshProUGUI>();
        CharacterData characterData = EEnemyMap.GetValue(aType).target as CharacterData;
        buttonText.text = characterData.m_CharacterClassName + " ("+ m_KeyboardShortcut + ")";

        // Each row value moves a button 350 right, and count modulo 5 moves it 150 down. Count 1
        // lands at (0, -150), count 5 at (350, 0) and count 7 at (350, -300).
        buttonObject.transform.localPosition = this.m_ButtonBase.transform.localPosition + new Vector3(m_Row * 350, (m_ButtonCount % 5) * -150, 0.0f);

        DebugNexSpawnMonsterButton button = buttonObject.GetComponent<DebugNexSpawnMonsterButton>();
        button.m_Enemy = aType;
        button.m_KeyboardShortCut = m_KeyboardShortcut;

        // Unity's A to Z key codes are consecutive, so buttons get A, B, C and so on. After Z the
        // shortcut jumps to Keypad0 and keeps increasing in enum order.
        m_KeyboardShortcut++;

        if (m_KeyboardShortcut == KeyCode.Z + 1)
        {
            m_KeyboardShortcut = KeyCode.Keypad0;
        }
    }

    public void SpawnMonster(EEnemy aEnemy)
    {
        KnightController knightController = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        Vector3 position = knightController.transform.position;

        // Falls back to the knight position set above when no combat zone is current.
        if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone() != null)
        {
            position = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        }

        MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemy, position);
    }
}
