// Engine stand-in: RenderSettings, the scene's fog and ambient light, kept as given.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientSkyColor { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
