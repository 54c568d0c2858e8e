/*
 * Defeat screen for the weekly boss fight: on start it plays the defeat sound and shows the boss,
 * the time left and the player's earlier best score and rank. Both exits save the game first, then
 * play the out animation, and only then act on m_Restart. A restart replays the stored mission;
 * otherwise the result-screen manager is told the lose screen is done and this screen hides. The
 * back button is blocked while the screen is open.
 */
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenWeeklyBossLose : UIScreen
{
  public RawImage m_BossImage;
  public TextMeshProUGUI m_BossName;
  public TextMeshProUGUI m_TimeLeftLabel;
  public TextMeshProUGUI m_BestScore;
  public TextMeshProUGUI m_BestRank;
  public LegoNexScreenAnimator m_Animator;
  private MissionData mMissionData;
  private bool m_Restart;


  void Start()
  {
    MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
    MonoSingleton<GameAudioManager>.Instance.Play2DSound("Defeat", 1f, 0f);

    m_Restart = false;
    BossProgressionManager pWeeklyBossManager = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager;
    
    pWeeklyBossManager.ShowGauntletTimeLeft(m_TimeLeftLabel);

    pWeeklyBossManager.ShowWeeklyBossImageAndName(m_BossImage, m_BossName);

    pWeeklyBossManager.UpdateScoreEntryDisplay(pWeeklyBossManager.PreviousScore, m_BestScore, m_BestRank);
  }


  public void OnBackClicked()
  {
    MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
  }


  public override void InitInfos(object a_Infos)
  {
    // Expects an object array whose first entry is the MissionData to replay on restart; the
    // as-cast leaves it null for any other type.
    var Data = (object[]) a_Infos;

    mMissionData = Data[0] as MissionData;

    MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackClicked;
  }

  protected void OnDestroy()
  {
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
    base.OnDestroy();
  }


  public void OnWorldMapButtonClick()
  {
    // The flag is set before saving because AnimOutCompleted reads it only after the save and
    // animation callbacks have run.
    m_Restart = false;
    MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompleted, false);
  }

  public void OnRestartClick()
  {
    m_Restart = true;
    MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompleted, false);
  }

  public void OnSaveGameCompleted()
  {
    m_Animator.PlayAnimOut(AnimOutCompleted);
  }

  void AnimOutCompleted(UIScreen aScreen)
  {
    if(m_Restart)
    {
      MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
      MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(mMissionData, true);
    }
    else
    {
      MonoSingleton<ResultScreenManager>.Instance.OnResultScreenLoseDone();
      MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }
  }
}
