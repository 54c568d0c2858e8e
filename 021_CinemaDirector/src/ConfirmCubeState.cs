/// <summary>
/// States of a world map point with a confirm prompt: out of reach, waiting for another prompt
/// to close, showing its prompt.
/// </summary>
public enum ConfirmCubeState
{
    INACTIVE,
    PENDING,
    ACTIVE
}
