/// <summary>
/// Four states, INITIALISATION 0 through DESPAWN 3.
/// </summary>
public enum EFoxState
{
    INITIALISATION,
    ORBIT,
    ATTACK,
    DESPAWN,
}
