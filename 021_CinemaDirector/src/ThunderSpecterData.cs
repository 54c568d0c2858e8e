/// <summary>
/// Fire wraith data variant that adds no fields of its own.
/// </summary>
public class ThunderSpecterData : FireWraithData
{
}
