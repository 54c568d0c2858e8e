/// <summary>
/// Commander visual reference type, reused with no added fields.
/// </summary>
public class PebblerLeaderVisualReference : ScurrierCommanderVisualReference
{
}
