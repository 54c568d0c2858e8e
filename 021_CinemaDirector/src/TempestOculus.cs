/// <summary>
/// Storm eye variant with an empty body; all behaviour comes from StormEye.
/// </summary>
public class TempestOculus : StormEye
{
}
