/// <summary>
/// enum for progress bar animation type
/// </summary>
public enum EProgressAnim
{
  /// <summary>
  /// Values run from 0, so inserting a name changes the stored value of every name after it.
  /// </summary>
  BackgroundFirst,
  FrontgroundFirst,
  SameTime,
  NoAnim,
  BackgroundOnly,
  ForegroundOnly
}
