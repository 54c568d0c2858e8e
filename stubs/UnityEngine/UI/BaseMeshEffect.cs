// Engine stand-in: BaseMeshEffect, the base of the effects on a graphic's mesh (no mesh is built).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
	}
}
