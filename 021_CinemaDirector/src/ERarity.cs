/// <summary>
/// Rarity levels valued 0 to 4 in order, with NONE last at 4.
/// </summary>
public enum ERarity
{
  BRONZE,
  SILVER,
  GOLD,
  CUSTOM,
  NONE
}
