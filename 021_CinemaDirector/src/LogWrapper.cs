/// <summary>
/// Logger handed to CSVLoggerProxy.Init; the proxy only tests it for null.
/// </summary>
public class LogWrapper
{
}
