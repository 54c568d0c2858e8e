  /// <summary>
	/// Power Type Enum
	/// </summary>
	/// coments EnumMapped
	/// stringValue powertypes 
	/// /comments
  public enum EPowerType
  {
  /// <summary>
  /// None
  /// </summary>
  /// coments LocalationValue None NaN the value of this on Globalification sheet
  /// /comments
      NONE = 0,

  /// <summary>
  /// DAMAGE Type
  /// </summary>
  /// coments LocalationValue Damage Damage the value of this on Globalification sheet
  /// /comments
      DAMAGE = 1,

  /// <summary>
  /// UTILITY Type
  /// </summary>
  /// coments LocalationValue Utility Utility the value of this on Globalification sheet
  /// /comments
      UTILITY = 2,
      
  /// <summary>
  /// CONTROL Type
  /// </summary>
  /// coments LocalationValue Control Control the value of this on Globalification sheet
  /// /comments
      CONTROL = 3,
      
  /// <summary>
  /// SUMMON Type
  /// </summary>
  /// coments LocalationValue Summon Summon the value of this on Globalification sheet
  /// /comments
      SUMMON = 4,
      
  /// <summary>
  /// FORBIDDEN Type
  /// </summary>
  /// coments LocalationValue Forbidden Forbidden the value of this on Globalification sheet
  /// /comments
      FORBIDDEN = 5
  }
