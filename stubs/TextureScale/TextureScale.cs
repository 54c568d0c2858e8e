// Stand-in for the texture-scaling helper script the hub used; only NullArrays is called.
using UnityEngine;

public static class TextureScale
{
	private static Color[] s_TexColors;
	private static Color[] s_NewColors;

	/// <summary>
	/// Releases the colour buffers shared by scaling calls.
	/// </summary>
	public static void NullArrays()
	{
		s_TexColors = null;
		s_NewColors = null;
	}
}
