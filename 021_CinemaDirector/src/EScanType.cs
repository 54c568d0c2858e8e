/// <summary>
/// enum for scan type
/// this enum is part of the scan
/// </summary>
public enum EScanType
{
  /// <summary>
  /// Values run from 0 in the order shown.
  /// </summary>
  ScanOnlyPower,
  ScanOnlyCombo,
  MechMissionIntro
}
