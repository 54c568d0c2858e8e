/// <summary>
/// Visual references for the rockspitter, unchanged from the firebreather's.
/// </summary>
public class RockspitterBouldronVisualReference : FirebreatherBloblinVisualReference
{
}
