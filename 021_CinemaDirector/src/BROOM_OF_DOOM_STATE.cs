/// <summary>
/// Lists the broom's states, numbered 1 to 6, so default zero matches none.
/// </summary>
public enum BROOM_OF_DOOM_STATE {
	APPEAR = 1,
	REVOLUTION,
	ATTACK,
	REPOSITION,
	DISAPPEAR,
	NONE,
}
