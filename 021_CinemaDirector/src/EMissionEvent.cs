/// <summary>
/// Two events, JestroIntro 0 and MerlokFortrex 1.
/// </summary>
public enum EMissionEvent
{
    JestroIntro,
    MerlokFortrex,
}
