/// <summary>
/// guide enum for onboarding power mastery chaest popup
/// </summary>
public enum EPowerMasteryStep
{
  /// <summary>
  /// The steps run from 0 in the order the player is guided through them.
  /// </summary>
  ClickFortrexMenu,
  ClickPowerCollection,
  ClickPowerInScrollList,
  ClickPowerInInfoPanel
}
