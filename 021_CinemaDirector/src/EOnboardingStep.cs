/*
 * Lists the onboarding steps with no explicit values, so each member is its position from 0.
 * Inserting, removing or reordering a member shifts the number of every later step.
 */
using System;

/// <summary>
/// Enum for each Onboarding step
/// </summary>
public enum EOnboardingStep
{
  /// <summary>
  /// PlayIntroVideo is 0, and each later step is one higher.
  /// </summary>
  PlayIntroVideo,
  ClickPower,
  MissionEventJestroIntro,                                                  // pertama kali bener2 battle/masuk ke action scene
  ShowArrowOnChest,                                                         // arahin ke chest
  DialogMerlokMission1Wave2,                                                // dialog merlok setelah dapet chest done
  WinMission_1_1,
  LoadMainMenu,                                                             // spawn gss dari jestro
  DialogMerlokFortrexMenu,
  ClickFortrexMenu,
  ClickPowerCollectionMenu,
  DialogMerlokPowerIntro,
  ShowArrowOnPower,
  WaitPowerVO,
  DialogMerlokClickBack,
  ShowArrowOnMission_1_2,
  ExplainChargeAttack,
  ShowArrowGoRight,                                                         // arrow go ke kanan (ke mall)
  LoadPowerCollection,
  DialogAvaRealScan,
  PlayFakeScanPowerVideo,
  ShowArrowOnSecondPower,
  DialogAvaScanVideo,
  ShowArrowOnRealScanButton,
  ShowArrowOnBackButton,
  ShowArrowOnMission_1_3,
  MissionEventFindAaron,
  MissionEventFindAxl,
  MissionEventFindLance,
  DialogMerlokThirdPower,
  ShowArrowOnFortrexMenu2,
  ClickPowerCollectionMenu2,
  GiveThirdPower,
  ShowArrowOnMission_1_4,
  PlayJestroIntro,
  ShowArrowOnMission_2_1,
  CutSceneKnightsUnite,
  ShowArrowOnMission_2_2,
  ExplainDash,
  WinMission_2_2,
  PopupMechUpgrade,
  ShowArrowOnFortrexMenu,
  ShowArrowOnMechUpgrade,
  /// <summary>
  /// UpgradeLvl01 through UpgradeLvl05 are consecutive values 42 to 46, so level n is UpgradeLvl01
  /// + (n − 1).
  /// </summary>
  UpgradeLvl01,
  UpgradeLvl02,
  UpgradeLvl03,
  UpgradeLvl04,
  UpgradeLvl05,
  ShowArrowOnMission_2_3,
  WinMission_2_3,
  ShowArrowOnMission_2_4,
  ShowArrowOpenPowerElements,
  WinMission_2_4,
  PopupQuest,
  ClickQuestMenu,
  ClickClaimQuest,
  WinMission_2_5,
  PopupChallenge,
  WinMission_2_6,
  PopupMacyMechUnlock,
  ExplainSonar,
  WinMission_2_8,
  WinMission_2_10,
  PopupAaronMechUnlock,
  WinMission_2_11,
  PopupShop,
  WinMission_3_1,
  PopupLanceMechUnlock,
  ExplainDashGPI,
  /// <summary>
  /// This is the last member, value 68, and any step added before it raises that value.
  /// </summary>
  OnboadingFinished
}
