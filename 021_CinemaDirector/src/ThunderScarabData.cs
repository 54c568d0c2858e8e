/// <summary>
/// Lava beetle data variant that adds no fields of its own.
/// </summary>
public class ThunderScarabData : LavaBeetleData
{
}
