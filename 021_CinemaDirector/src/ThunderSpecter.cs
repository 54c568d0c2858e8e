/// <summary>
/// Fire wraith variant with an empty body; all behaviour is inherited.
/// </summary>
public class ThunderSpecter : FireWraith
{
}
