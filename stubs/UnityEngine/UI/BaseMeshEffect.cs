// Engine stand-in: BaseMeshEffect, the base of the effects that alter a graphic's mesh (no mesh is built).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic => GetComponent<Graphic>();
	}
}
