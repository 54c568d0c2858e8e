/// <summary>
/// Each value is the lowest owned count in its band, for example OwnsBetween21And50 is 21, and
/// OwnsAll is 10000.
/// </summary>
public enum EPowerOwnCount {
  OwnsBetween1And3 = 1,
  OwnsBetween4And10 = 4,
  OwnsBetween10And20 = 10,
  OwnsBetween21And50 = 21,		
  OwnsBetween51And100 = 51,		
  OwnsBetween101And150 = 101,		
  OwnsBetween151And200 = 151,		
  OwnsBetween201And250 = 201,		
  OwnsBetween251And300 = 251,		
  OwnsMoreThan301 = 301,		
  OwnsAll = 10000		
}
