/// <summary>
/// Names shared by the powers: the sound events they play.
/// </summary>
public static class Constants
{
	public static class AudioNames
	{
		public const string POWER_PHOENIXBLAZE = "Power_PhoenixBlaze";
	}
}
