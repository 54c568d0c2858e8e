/// <summary>
/// Enum to determine the flow type during scanning
/// Normal Flow, Single Scan Flow, and Combo Flow
/// </summary>
public enum EScanFlowType
{
  /// <summary>
  /// Determined by the available combo
  /// </summary>
  DEFAULT,
  
  /// <summary>
  /// Determined by scanning via normal screen (scan only one)
  /// </summary>
  SINGLE,
  
  /// <summary>
  /// Determined by entering the scan combo path when entering the power collection
  /// </summary>
  COMBO
}
