using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionBriefing : UIScreen
{
    private const string UI_BOSS_IMAGE = "UiMonster{0}_Ui";
    private const string UI_DEATH_IMAGE = "UiIconDeath{0}_Ui";
    private const string UI_ENEMY_DIFFICULTY_BACKGROUND = "UiPanel02{0}_Ui";

    private const string UI_DEATH_EASY = "Easy";
    private const string UI_DEATH_MEDIUM = "Medium";
    private const string UI_DEATH_HARD = "Hard";
    private const string UI_DEATH_BOSS = "Boss";
    private const string UI_DEATH_EMPTY = "Empty";
    private const string UI_GREEN_DIFFICULTY = "Green";
    private const string UI_YELLOW_DIFFICULTY = "Yellow";
    private const string UI_RED_DIFFICULTY = "Red";

    public TextMeshProUGUI MaximumLootText = null;
    public TextMeshProUGUI MiniBossEnemyTypeText=null;
    public TextMeshProUGUI m_ExpText = null;
    public Image BossImage=null;
    public List<ImageIgloo> DifficultyImages;
    public ImageIgloo EnemyDifficultyBackgroundImage=null;
    public TextMeshProUGUI MissionTitle=null;
    public TextMeshProUGUI MissionDesc=null;
    public TextMeshProUGUI RequiredLevelText=null;
    
    public TextMeshProUGUI m_ChestText = null;
    public ImageIgloo m_ChestImage = null;
    public ButtonIgloo m_StartLvlBtn=null;
    
    public List<string> m_ChestString = null;
    public List<LocalizationID> m_ChestID = null;
    
    public GameObject m_LevelRequirementPanel;

    private const int                       CHEST_MATERIAL_ID = 0;
    private const int                       GLOW_MATERIAL_ID = 1;

    private MissionData                   mFightData=null;

    public override void InitInfos(object a_Infos)
    {
        object[] lArray = (object[])a_Infos;
        mFightData = lArray[0] as MissionData;

        DisplayMaximumLoot();

        MissionTitle.text = mFightData.m_MissionNameID.Text;
        MissionDesc.text = mFightData.m_MissionDescriptionID.Text;
        RequiredLevelText.text = string.Format(RequiredLevelText.text, mFightData.BattleLevelRequirement);

        m_ExpText.text = MonoSingleton<CharacterLevelManager>.Instance.GetEndBattleXP(mFightData.MissionDifficulty, mFightData.MissionOrder, true).ToString();
        SetFightTypeIcon();
        
        m_ChestImage.SpriteName = m_ChestString[(int)mFightData.BattleType];
        m_ChestImage.Refresh();
        m_ChestText.text = m_ChestID[(int)mFightData.BattleType].Text;

        m_StartLvlBtn.interactable = mFightData.BattleLevelRequirement <= MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel;

        m_LevelRequirementPanel.SetActive(!m_StartLvlBtn.IsInteractable());
        //-----------------------------------INIT------------------------------------------------
        //initialiser les infos
        base.InitInfos(a_Infos);
        #if ENABLE_ANALYTICS
        AnalyticsManager.ScreenAnalytics.StartLogMissionBriefScreenEvent();
        #endif

        StartCoroutine(LoadEnemyDataInfo());
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }

    IEnumerator LoadEnemyDataInfo()
    {
        RData      enemyDataRData = EEnemyMap.GetValue(mFightData.MinibossEnemyType);
        yield return enemyDataRData.Load();
        var enemyData = enemyDataRData.target as EnemyData;
        BossImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + string.Format(UI_BOSS_IMAGE, enemyData.Name).Replace(" ", string.Empty));
        MiniBossEnemyTypeText.text = enemyData.m_NameLocID.Text;
        enemyDataRData.Dispose();
    }
    
    public void OnClickBack()
    {
        //---------------------------------ON TRACK CLOSURE------------------------------------------
        #if ENABLE_ANALYTICS
        AnalyticsManager.ScreenAnalytics.EndLogMissionBriefScreenEvent("ExitButton");
        #endif
        //-------------------------------------------------------------------------------------------
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    protected void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        base.OnDestroy();
    }

    //-----------------------------------------------------------------------------------------------------------
    //---------------------------------NAVIGATION--------------------------------------------------------------------
    public void OnClickFight()
    {
        //---------------------------------ON TRACK CLOSURE------------------------------------------
        #if ENABLE_ANALYTICS
        AnalyticsManager.ScreenAnalytics.EndLogMissionBriefScreenEvent("PlayButton");
        #endif
        //-------------------------------------------------------------------------------------------

        TutorialManager tutoManager = MonoSingleton<TutorialManager>.Instance;
        MissionData tutoMission = tutoManager.GetCurrentTutorialMission();
        if (tutoManager.IsTutorialActive && tutoMission == mFightData)
        {
        }
        else
        {
            MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(mFightData);
        }
    }

    private void DisplayMaximumLoot()
    {       
        MaximumLootText.text = string.Format(MaximumLootText.text, MonoSingleton<CharacterLevelManager>.Instance.GetEndBattleXP(mFightData.MissionDifficulty, mFightData.MissionOrder, true).ToString());
    }

    private void SetFightTypeIcon()
    {
        switch (mFightData.BattleType)
        {
            case EBattleType.EASY:
                DifficultyImages[0].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_EASY);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_GREEN_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
                break;
            case EBattleType.REGULAR:
                DifficultyImages[0].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_MEDIUM);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_MEDIUM);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_YELLOW_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
                break;
            case EBattleType.HARD:
                DifficultyImages[0].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_RED_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
                break;
            case EBattleType.BOSS:
                DifficultyImages[0].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName  = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_RED_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
                break;
        }
    }
}
