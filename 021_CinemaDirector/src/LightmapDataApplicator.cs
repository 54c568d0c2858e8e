/*
 * On Start, copies a stored lightmap index and scale-offset onto a renderer, reassigns each
 * material's shader found by name, then destroys itself.
 */
using UnityEngine;

public class LightmapDataApplicator : MonoBehaviour
{
	public Renderer m_Renderer;
	public int m_LightmapIndex;
	public Vector4 m_LightmapOffset;

	void Start ()
	{
		SetValuesInRenderer();
		ResetShaders();

		Destroy(this);
	}

	public void SetValuesInRenderer()
	{
		if(m_Renderer != null)
		{
			m_Renderer.lightmapIndex		 = m_LightmapIndex;
			m_Renderer.lightmapScaleOffset = m_LightmapOffset;
		}
	}

	void ResetShaders()
	{
		for(int i = 0; i < m_Renderer.materials.Length; i++)
		{
			if(m_Renderer.materials[i] != null)
			{
				// Shader.Find with the material's own shader name swaps in the loaded shader of
				// that name.
				m_Renderer.materials[i].shader = Shader.Find(m_Renderer.materials[i].shader.name);
			}
		}
	}
}
