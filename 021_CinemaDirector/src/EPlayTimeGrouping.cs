/// <summary>
/// Each value is the upper bound in hours of its band, and the top band uses 20 even though it has
/// no upper bound.
/// </summary>
public enum EPlayTimeGrouping
{
  /// <summary>
  /// For example, 2.5 hours played falls in the band whose value is 3.
  /// </summary>
  PlayedLessThan2Hours = 2,			// played less than 2 hours
  PlayedBetween2And3Hours = 3,		// played between 2 and 3 hours
  PlayedBetween3And4Hours = 4,		// played between 3 and 4 hours
  PlayedBetween4And6Hours = 6,		// played between 4 and 6 hours
  PlayedBetween6And8Hours = 8,		// played between 6 and 8 hours
  PlayedBetween8And12Hours = 12,		// played between 8 and 12 hours
  PlayedBetween12And16Hours = 16,		// played between 12 and 16 hours
  PlayedMoreThan16Hours = 20			// played more than 16 hours
}
