/// <summary>
/// Commander data type, reused with no added fields.
/// </summary>
public class PebblerLeaderData : ScurrierCommanderData
{
}
