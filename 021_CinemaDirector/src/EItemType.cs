/// <summary>
/// Item kinds start at 2, so 0 and 1 map to no member.
/// </summary>
public enum EItemType
{
    Currency = 2,
    Blueprint = 3
}
