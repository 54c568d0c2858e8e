// Stand-in for the VPaint vertex-painting library: the painted object; the instance material it is given goes on its
// renderer (no vertex colours are applied).
using UnityEngine;

public class VPaintObject : MonoBehaviour
{
	public void SetInstanceMaterial(Material aMaterial)
	{
		Renderer lRenderer = GetComponent<Renderer>();
		if (lRenderer != null)
			lRenderer.sharedMaterial = aMaterial;
	}
}
