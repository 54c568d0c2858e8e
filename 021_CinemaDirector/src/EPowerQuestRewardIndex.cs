/// <summary>
/// Get Id of power who participated in power quest
/// this enum is the reward power INDEX
/// </summary>
public enum EPowerQuestRewardIndex
{
  /// <summary>
  /// Values run from 0, so a reward index is the number of powers minus three.
  /// </summary>
  ThreePower,
  FourPower,
  FivePower,
  SixPower,
  SevenPower
}
