/// <summary>
/// A status effect on a character (StatusEffect).
/// </summary>
public interface IStatusEffect
{
}
