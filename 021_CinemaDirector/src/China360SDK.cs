/// <summary>
/// Static update-check entry point whose method body is empty, so calls do nothing.
/// </summary>
public static class China360SDK
{
	public static void China360UpdateCheck()
	{
	}
}
