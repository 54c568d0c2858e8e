// Stand-in for the TextMeshPro library: the editor's change notice for sprite assets (nothing listens outside the editor).
namespace TMPro
{
	public static class TMPro_EventManager
	{
		public static void ON_SPRITE_ASSET_PROPERTY_CHANGED(bool isChanged, UnityEngine.Object obj) { }
	}
}
