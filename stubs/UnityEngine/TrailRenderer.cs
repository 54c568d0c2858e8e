// Engine stand-in: TrailRenderer keeping its trail time.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
