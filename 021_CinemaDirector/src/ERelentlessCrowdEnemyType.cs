/// <summary>
/// Collection of enemy types in the random world
/// </summary>
public enum ERelentlessCrowdEnemyType {
  /// <summary>
  /// The explicit 139 is used as the value here, not a position in the list.
  /// </summary>
  PEBBLER_FIGHTER = 139
}
