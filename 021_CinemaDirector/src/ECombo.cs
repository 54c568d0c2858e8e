/// <summary>
/// The three phases a combo power is assembled from, in play order (the category index of each).
/// </summary>
public enum ECombo
{
	CONJURATION,
	BEHAVIOR,
	OUTCOME
}
