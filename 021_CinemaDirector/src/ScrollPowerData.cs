/// <summary>
/// One power entry of a power column.
/// </summary>
public class ScrollPowerData
{
	public EPower m_PowerId;
}
