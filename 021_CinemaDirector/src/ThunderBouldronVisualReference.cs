/// <summary>
/// Visual reference for the bloblin variant that adds no fields.
/// </summary>
public class ThunderBouldronVisualReference : VolcanoBloblinVisualReference
{
}
