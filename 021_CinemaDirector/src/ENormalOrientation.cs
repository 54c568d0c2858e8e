/// <summary>
/// Inward is 0 and Outward is 1.
/// </summary>
public enum ENormalOrientation
{
    Inward,
    Outward,
}
