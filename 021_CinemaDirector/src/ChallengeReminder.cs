/*
 * Shows the current challenge description and icon, holding a counted texture reference from the
 * sprite resources manager and forcing a canvas update when the object is re-enabled or the app
 * regains focus.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChallengeReminder : MonoBehaviour
{
	public RawImage m_Icon;
	public TextMeshProUGUI m_Text;
	private Texture m_Texture;
	
	public void Init()
	{
		m_Text.text = MonoSingleton<ChallengeManager>.Instance.GetCurrentChallengeDescription();
		string linkageTexture = MonoSingleton<ChallengeManager>.Instance.CurrentChallengeLinkageTexture;
		// Releases the reference held for the previous icon before taking one for the new texture,
		// so repeated Init calls keep one reference.
		if (m_Icon.texture != null)
		{
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(m_Icon.texture);
		}
		m_Texture = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddTextureReference(linkageTexture);
		m_Icon.texture = m_Texture;
	}
	
	private void OnEnable()
	{
		Refresh();
		// The icon is reassigned from the stored texture each time the object is enabled.
		m_Icon.texture = m_Texture;
	}
	
	public void OnDestroy()
	{
		if (m_Icon.texture != null)
		{
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(m_Icon.texture);
			m_Icon.texture = null;
		}
		m_Texture = null;
	}
	
	private void OnApplicationFocus(bool state)
	{
		if (state)
		{
			Refresh();
			m_Icon.texture = m_Texture;
		}
	}
	
	private void Refresh()
	{
		// A canvas update is forced only when an icon is set.
		if (m_Icon.texture != null)
		{
			Canvas.ForceUpdateCanvases();
		}
	}
	
}
