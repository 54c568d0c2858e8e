/*
 * Popup that introduces the weekly boss. InitInfos fills in the title, name and icon, records when
 * the reveal or the regular popup was seen, and starts a countdown of the time left that updates
 * once per second when a boss and server time are known. From here the player can open the
 * leaderboard, or the login popup when not logged in, start the weekly boss fight, or cancel.
 * Cancelling hides the popup and runs an optional callback passed as the second entry of the init
 * array.
 */
using System;
using System.Collections;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyBossPopupInfo : UIScreen
{
  private const string LEADERBOARD_TIMER_FORMAT = "{0:D2}:{1:D2}:{2:D2}";
  private const string VEHICLE_STRING_ID = "Vehicle";
  private const string BOSS_ICON_STRING = "Screens/Leaderboards/WeeklyBoss/{R}/UiWeeklyBoss{0}_Ui"; 

  public GameObject m_FirstTimePanel;
  public GameObject m_UsualPanel;
  public TextMeshProUGUI TitleLabel;
  public TextMeshProUGUI BossNameLabel;
  public TextMeshProUGUI TimeLeftLabel;
  public RawImage m_BossIcon;
  EnemyData m_EnemyData;
  System.Action mCallback;
  
  public override void InitInfos(object a_Infos)
  {
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed += CancelButtonClick;

    var data = (object[]) a_Infos;
    
    m_EnemyData = (EnemyData) data[0];
    
    TitleLabel.text = LocalizationManager.GetTermTranslation("WeeklyBoss/Title", false, 0);
    BossNameLabel.text = m_EnemyData.m_NameLocID.Text;
    string uri = BOSS_ICON_STRING;
    // The icon path is built by putting the upper-cased retina value in place of {R} and the
    // enemy's icon name in place of {0}.
    uri = uri.Replace("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper());
    //unload and load text for vram fix
    Resources.UnloadAsset(m_BossIcon.texture);
    m_BossIcon.texture = Resources.Load<Texture>(uri.Replace("{0}", m_EnemyData.BossIconName));
    m_BossIcon.enabled = true;
    //If it's the first time we display, we must update some stuff
    //and display slightly different text tree
    if(!MonoSingleton<ProgressionManager>.Instance.m_WeeklyBossNodeRevealed)
    {
      // While the node-revealed flag is false the first-time panel replaces the usual one; this
      // popup does not set that flag itself.
      m_FirstTimePanel.gameObject.SetActive(true);
      m_UsualPanel.gameObject.SetActive(false);

      //We save when we have seen the weekly boss rveveal
      MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.TimeUserSawWeeklyReveal = DateTime.Now;
    }
    else
    {
      //We save when the player last saw the popup
      MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.TimeUserSawWeeklyPopup = DateTime.Now;
    }

    // The countdown runs only while a weekly boss is known, and only once the weekly
    // data has been retrieved.
    if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.m_CurrentWeeklyBoss != EEnemy.NONE &&
        MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasServerTime)
    {
      StartCoroutine(UpdateLeaderboardTimer());
    }

    // The callback is optional; without a second entry CancelButtonClick only hides the popup.
    if(data.Length > 1)
    {
      mCallback = (System.Action) data[1];
    }
    
  }

  
  private IEnumerator UpdateLeaderboardTimer()
  {
    while (true)
    {
      MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.ShowGauntletTimeLeft(TimeLeftLabel);
      // The loop never ends on its own; it runs until the coroutine is stopped or its object is
      // destroyed or disabled.
      yield return new WaitForSeconds(1f);
    }
  }

  public void LeaderboardButtonClick()
  {
    if(MonoSingleton<LegoIdManager>.Instance.IsLoggedIn)
    {
      MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GauntletPopup, null);
    }
    else
    {
      MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.LoginLegoIdPopup, null);
    }

    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
  }

  public void FightButtonClick()
  {
    // Clearing the current mission and setting the challenge to -1 happen before the missing-data
    // check, so they stay in effect even when the fight is aborted.
    MonoSingleton<ChallengeManager>.Instance.SetCurrentMission(null);
    MonoSingleton<ChallengeManager>.Instance.SetCurrentChallenge(-1);

    BossProgressionManager.s_IsWeeklyRememberShown = true;

    MissionData fightData = MonoSingleton<CombatManager>.Instance.WeeklyBossMissionData;

    if(fightData == null)
    {
      DebugNex.LogError("Weekly Boss Popup Info fightData is null");
      return;
    }

    // m_FortrexPos is set to the weekly boss node position before combat is prepared.
    MonoSingleton<NavigationManager>.Instance.m_FortrexPos = MonoSingleton<CombatManager>.Instance.m_WeeklyBossNodePosition;

    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(fightData, false);
  }

  public void CancelButtonClick()
  {
    // Unsubscribing here stops a second back press from running cancel again after the popup has
    // hidden.
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= CancelButtonClick;
    
    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    if(mCallback != null)
    {
      mCallback();
    }
  }

  protected void OnDestroy()
  {
    StopCoroutine(UpdateLeaderboardTimer());
    
    //Must unload the image thats shown as the memory leak is noticeable
    Resources.UnloadAsset(m_BossIcon.texture);
    base.OnDestroy();
  }

}
