/// <summary>
/// Storm eye data variant that adds no fields of its own.
/// </summary>
public class TempestOculusData : StormEyeData
{
}
