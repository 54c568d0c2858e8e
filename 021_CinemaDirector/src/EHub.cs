/// <summary>
/// Chooses between the News hub at 0 and the Video hub at 1.
/// </summary>
public enum EHub
{
    News,
    Video,
}
