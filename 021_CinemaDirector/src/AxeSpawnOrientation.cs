/// <summary>
/// Side an axe of TheAxeOfMerlok power comes from.
/// </summary>
public enum AxeSpawnOrientation
{
	LEFT,
	RIGHT,
	BACK,
	FRONT
}
