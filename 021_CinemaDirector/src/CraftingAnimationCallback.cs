/*
 * Relays two animation events to the crafting popup: first it shows the completion effect, then it
 * unlocks the back button.
 */
using UnityEngine;

public class CraftingAnimationCallBack : MonoBehaviour 
{
	public CraftingPopup m_CraftingPopup;

	public void OnAnimationFinish()
	{
		m_CraftingPopup.ShowChallengeFXCompletion();
	}

	public void OnCompletionFXFinish()
	{
		m_CraftingPopup.UnlockBackButton();
	}
}
