/// <summary>
/// Four states numbered from zero; None is zero, so an unset field reads as None.
/// </summary>
public enum VinePointCacheState
{
	None,
	Start,
	Idle,
	End
}
