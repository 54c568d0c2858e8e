/*
 * Animation-event receiver for the equip-gem shield animation. It forwards the intro-finished and
 * mech-entered events to EquipGemScreen and plays the shield sound.
 */
using UnityEngine;

public class EquipGemShieldAnimationCallback : MonoBehaviour 
{
	public EquipGemScreen m_EquipGemScreen;
	private const string SHIELD_SOUND = "ShieldAnimation_SFX";
	
	public void OnIntroAnimationFinishedCallback()
	{
        // Skipped while the loading screen is active, so neither the intro callback nor the sound
        // fires behind it.
        if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen))
		{
			m_EquipGemScreen.OnIntroAnimationFinished();
		}
	}

	public void OnMechEnteredCallback()
	{
		m_EquipGemScreen.OnMechEnteredAnimEvent();
	}

    public void PlaySoundOnShieldAnim()
    {
        if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen))
		{
			GameAudioManager.Instance.Play2DSound(SHIELD_SOUND);
		}
    }
}
