/// <summary>
/// Specific data type for EPower.ALL_UNRELEASED_POWER; it adds nothing to PowerData.
/// </summary>
public class AllUnreleasedPowerData : PowerData
{
	public AllUnreleasedPowerData()
		: base()
	{
	}
}
