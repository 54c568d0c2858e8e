/// <summary>
/// Numbering starts at APPEAR = 1, so NONE is 5 and an unset field holds an unnamed 0.
/// </summary>
public enum WEAPON_STATE
{
	APPEAR = 1,
	ROTATION,
	ATTACK,
	DISAPPEAR,
	NONE
}
