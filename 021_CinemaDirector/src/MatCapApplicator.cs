/*
 * Applies MatCap textures from the registered LevelLoader to this object's SkinnedMeshRenderer
 * materials when the component is enabled. It then removes itself, and every early exit removes it
 * too.
 */
using UnityEngine;

public class MatCapApplicator : MonoBehaviour
{
	public enum MatCApType
	{
		Gloss,
		SemiGloss,
		Matte,
		Lava
	}
	/// <summary>
	/// Holds one type per renderer material, in the same order; if the two counts differ, nothing
	/// is applied.
	/// </summary>
	public MatCapApplicator.MatCApType[] m_MatCapTypes;
	private SkinnedMeshRenderer m_CharacterRenderer;

	private const string LEVEL_LOADER_TAG = "LevelLoader";

	void OnEnable()
	{
		ApplyMatCap();
	}

	private void ApplyMatCap()
	{
		if (BelmeZa.MonoSingleton<CombatManager>.Instance == null || BelmeZa.MonoSingleton<CombatManager>.Instance.levelLoaderGo == null)
		{
			Destroy(this);
			return;
		}

		LevelLoader __levelLoader = BelmeZa.MonoSingleton<CombatManager>.Instance.levelLoaderGo.GetComponent<LevelLoader>();

		if (__levelLoader == null)
		{
			Destroy(this);
			return;
		}

		m_CharacterRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
		if (m_CharacterRenderer == null)
		{
			Destroy(this);
			return;
		}

		if (m_CharacterRenderer.materials.Length != m_MatCapTypes.Length)
		{
			Destroy(this);
			return;
		}

		// Materials are set in order, so if a later type has no texture, the earlier materials
		// keep what they already got. The texture is null when the resource's target isn't a
		// Texture2D.
		for (int materialIndex = 0; materialIndex < m_MatCapTypes.Length; materialIndex++)
		{
			BelmeZa.RData __matCap = __levelLoader.MatCap(m_MatCapTypes[materialIndex]);
			if (__matCap == null)
			{
				Destroy(this);
				return;
			}

			Texture2D __matCapTexture = __matCap.target as Texture2D;
			if (m_CharacterRenderer.materials[materialIndex].HasProperty("_MatCap"))
			{
				m_CharacterRenderer.materials[materialIndex].SetTexture("_MatCap", __matCapTexture);
			}
		}

		Destroy(this);
	}
}
