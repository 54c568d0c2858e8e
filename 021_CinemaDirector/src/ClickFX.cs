using UnityEngine;
using UnityEngine.EventSystems;
using BelmeZa;

/// <summary>
/// Plays its click FX (from the generic pool) on the button it sits on each time the button is
/// clicked while the component is enabled.
/// </summary>
public class ClickFX : MonoBehaviour, IPointerClickHandler
{
	private const float FX_DURATION = 1f;

	public EFX m_FXToPlay = EFX.UI_CLICK;

	public void OnPointerClick(PointerEventData aEventData)
	{
		if (enabled)
		{
			MonoSingleton<FXManager>.Instance.PlayFX(m_FXToPlay, transform.position, Vector3.zero, FX_DURATION, FXManager.GENERIC_POOL_GROUP_NAME);
		}
	}
}
