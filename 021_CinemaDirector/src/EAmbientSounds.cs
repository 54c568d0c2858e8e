/// <summary>
/// Ambient loops; a value's name is the name of its sound, NONE is no ambient.
/// </summary>
public enum EAmbientSounds
{
    NONE = 0
}
