// Stand-in for the texture-scaling helper script the hub used; only NullArrays is called.
public static class TextureScale
{
	/// <summary>
	/// Would release the colour buffers of scaling calls; none are made here, so none are held.
	/// </summary>
	public static void NullArrays()
	{
	}
}
