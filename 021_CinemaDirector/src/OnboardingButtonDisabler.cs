/*
 * Keeps the ButtonIgloo on this object non-interactable by switching it off every frame until
 * ActivateButton turns it back on.
 */
using UnityEngine;

public class OnboardingButtonDisabler : MonoBehaviour {

	private ButtonIgloo m_ButtonIgloo;

	public OnboardingButtonDisabler () {
	}

	private void Awake () {
		m_ButtonIgloo = this.GetComponent<ButtonIgloo> ();
		if (m_ButtonIgloo == null) {
			Debug.LogError ("Onboarding Button disabler placed on object that has no onboarding button");
		}
	}

	private void Update () {
		if (m_ButtonIgloo != null) {
			m_ButtonIgloo.interactable = false;
		}
	}

	/// <summary>
	/// This lasts only if the component is then destroyed, as RemoveButtonDisabler does; otherwise
	/// the next Update disables the button again.
	/// </summary>
	public void ActivateButton () {
		if (m_ButtonIgloo != null) {
			m_ButtonIgloo.interactable = true;
		}
	}
}
