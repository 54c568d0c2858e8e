/// <summary>
/// Commander enemy, reused with no changes under this name.
/// </summary>
public class PebblerLeader : ScurrierCommander
{
}
