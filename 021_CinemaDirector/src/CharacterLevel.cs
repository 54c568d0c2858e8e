/// <summary>
/// One team level: the total earned XP needed to reach it.
/// </summary>
[System.Serializable]
public class CharacterLevel
{
    public int XPRequired;
}
