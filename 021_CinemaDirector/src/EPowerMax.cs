/// <summary>
/// Maximum number of powers by kind: Regular is the count of equipped power slots.
/// </summary>
public enum EPowerMax
{
	Regular = 3
}
