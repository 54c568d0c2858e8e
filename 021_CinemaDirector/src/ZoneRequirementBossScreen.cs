/*
 * Popup describing what a world zone needs before it unlocks: a team level and, through the last
 * required mission, a boss. InitInfos reads the zone data and its spawn, fills the level part at
 * once and starts a coroutine that loads the boss name, image and completion check. The unlock
 * button and lock icons follow ZoneRequirementData's overall check, and unlocking hides the popup,
 * activates the spawn and refreshes the world zones.
 */
using System.Collections;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ZoneRequirementBossScreen : UIScreen {

    const string        FORMAT_SPRITE_ZONE = "UiZone{0}_Ui";
    public TextMeshProUGUI       m_ZoneNameText = null;
    public TextMeshProUGUI       m_LevelText = null;
    public TextMeshProUGUI       m_LevelNumberText = null;
    public GameObject       m_LevelCheckbox = null;
    public ButtonIgloo      m_UnlockButton = null;

    public GameObject       m_LockIcon = null;
    public GameObject       m_UnlockedIcon = null;

    public TextMeshProUGUI       m_BossText = null;
    public LocalizationID   m_BossLocID = null;
    public GameObject       m_BossCheck = null;
    public RawImage         m_BossImage = null;

    public ImageIgloo       m_ZoneImage = null;

    public LocalizationID	m_LevelLocalization = null;
    


    private ZoneRequirementData m_ZoneRequirement = null;

    private ZoneRequirementSpawn m_ZoneRequirementSpawn = null;
    
    //------------------------------------Init------------------------------------------------
    public override void InitInfos(object a_Infos)
    {        
        // The init data must be an object array holding the ZoneRequirementData at index 0 and the
        // ZoneRequirementSpawn at index 1.
        object[] lArray = (object[])a_Infos;
        m_ZoneRequirement = lArray[0] as ZoneRequirementData;
        m_ZoneRequirementSpawn = lArray[1] as ZoneRequirementSpawn;

        // Starts in the locked state; UpdateRequirementInfo then sets the icons from the actual
        // check.
        m_LockIcon.SetActive(true);
        m_UnlockedIcon.SetActive(false);

        m_ZoneNameText.text = m_ZoneRequirement.m_NameLocID.Text;
        UpdateRequirementInfo();

        base.InitInfos(a_Infos);
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }
    
    public void OnClickBack()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        // Closing hands control back to the world map character.
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    protected void OnDestroy()
    {
        // Only unsubscribes while the input manager instance still exists.
        if (MonoSingleton<InputManager>.IsInstantiated)
        {
            MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        }
        base.OnDestroy();
    }

    public void OnClickUnlock()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        // The popup is hidden before the spawn activates; world zones are then refreshed only if a
        // world map manager exists.
        m_ZoneRequirementSpawn.Activate();

        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.UpdateWorldZones();
        }
    }

    //------------------------------------Update------------------------------------------------

    void UpdateRequirementInfo()
    {
        //Niveau
        UpdateLevelRequirement();
        //Boss
        StartCoroutine(UpdateBossRequirement());

        //Enable bouton
        bool isUnlockable = ZoneRequirementData.AreRequirementsFulfilled(m_ZoneRequirement);
        // This check runs while the boss coroutine may still be loading, so the button state does
        // not wait for the boss display.
        m_UnlockButton.interactable = isUnlockable;
        m_LockIcon.SetActive(!isUnlockable);
        m_UnlockedIcon.SetActive(isUnlockable);
    }

    private void UpdateLevelRequirement()
    {
        m_LevelText.text = m_LevelLocalization.Text;
        m_LevelNumberText.text = m_ZoneRequirement.LevelRequired.ToString();

        // The checkbox is only switched on here, never off.
        if (MonoSingleton<ProgressionManager>.Instance.TeamLevel >= m_ZoneRequirement.LevelRequired)
        {
            m_LevelCheckbox.SetActive(true);
        }
        m_ZoneImage.ChangeSprite(string.Format(FORMAT_SPRITE_ZONE, m_ZoneRequirement.m_Zone));
    }

    private IEnumerator UpdateBossRequirement()
    {
        // With no required missions the boss section is left as it is.
        if (m_ZoneRequirement == null || m_ZoneRequirement.m_MissionRequiredData == null || m_ZoneRequirement.m_MissionRequiredData.Count == 0)
        {
            yield break;
        }
        // Only the last entry of the required mission list drives the boss display.
        MissionData missionData = m_ZoneRequirement.m_MissionRequiredData[m_ZoneRequirement.m_MissionRequiredData.Count - 1].target as MissionData;

        EnemyData bossData = null;
        RData bossRData = GetMissionBossRData(missionData);
        if (bossRData != null)
        {
            // The enemy data is read from the loaded handle, which is then disposed.
            yield return bossRData.Load();
            bossData = bossRData.target as EnemyData;
            bossRData.Dispose();
        }
        
        // The previous boss texture is unloaded before being replaced, so repeated runs do not
        // keep old textures loaded.
        if (m_BossImage.texture != null)
        {
            Resources.UnloadAsset(m_BossImage.texture);
            m_BossImage.texture = null;
        }

        m_BossText.text = string.Empty;

        if (bossData != null)
        {
            // The localized template has its "{0}" replaced by the boss name; when the name is
            // empty the text stays blank but the image still loads.
            if (bossData.m_NameLocID.Text != string.Empty)
            {
                string bossDefeatedString = GetLocalizedString(m_BossLocID).Replace("{0}", bossData.m_NameLocID.Text);
                m_BossText.text = bossDefeatedString;
            }
            // Uses the same resource path scheme as the leaderboard's weekly boss image.
            m_BossImage.texture = Resources.Load<Texture>(LeaderboardPopup.GetBossTextureFilename(bossData));
        }
            if (MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(missionData.Id))
            {
                m_BossCheck.SetActive(true);
            }
    }

    private string GetLocalizedString(LocalizationID aLocId)
    {
        // Returns an empty string when the localization id has no text id.
        return !string.IsNullOrEmpty(aLocId.m_TextID) ?
         aLocId.Text :
	     string.Empty;
    }

    private RData GetMissionBossRData(MissionData aMissionData)
    {
        RData lEnemyRData = null;
        // Only boss missions yield enemy data; any other battle type returns null, leaving the
        // boss image and text empty.
        if (aMissionData.BattleType == EBattleType.BOSS)
        {
            lEnemyRData = EEnemyMap.GetValue(aMissionData.MinibossEnemyType);
        }

        return lEnemyRData;
    }
}
