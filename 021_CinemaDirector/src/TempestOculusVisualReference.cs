/// <summary>
/// Storm eye visual reference variant that adds no fields of its own.
/// </summary>
public class TempestOculusVisualReference : StormEyeVisualReference
{
}
