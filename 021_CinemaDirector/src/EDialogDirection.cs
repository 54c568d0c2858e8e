/// <summary>
/// Dialog placement choices: None 0, Left 1, Right 2, Anim 3.
/// </summary>
public enum EDialogDirection
{
	None = 0,
	Left,
	Right,
	Anim
}
