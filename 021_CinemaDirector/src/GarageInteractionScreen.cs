/*
 * Garage overlay that hooks the back button and loads its sound bank on Start, then releases both
 * on destroy. PlayCelebration shows the current vehicle's name and the completed label in upper
 * case, turns on the celebration object and plays the sound. Back returns the garage to its
 * upgrade view.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

public class GarageInteractionScreen : UIScreen
{
	public string m_CelebrationSound;
	public SoundBankInfo m_SoundBankInfo = null;

	public TextMeshProUGUI m_VehicleName;
	public TextMeshProUGUI m_TapToPlayText;
	public GameObject m_VehicleFinishedCelebration;
		
	// Use this for initialization
	void Start () 
	{
        MonoSingleton< InputManager >.Instance.OnBackButtonPressed += this.BackButtonClick;
		MonoSingleton<AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, null);
	}
		
	protected override void OnDestroy()
	{
		MonoSingleton< InputManager >.Instance.OnBackButtonPressed -= this.BackButtonClick;
		MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
	}
		
	public void PlayCelebration()
	{
		// Name and label are joined by a newline followed by a space.
		m_VehicleName.text = MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.m_NameLocID.Text.ToUpper() + "\n " +  MonoSingleton<GarageManager>.Instance.m_CompletedID.Text.ToUpper();
		m_VehicleFinishedCelebration.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySound(m_CelebrationSound, 1.0f, 0.0f, 0.0f);
	}

	public void BackButtonClick()
	{
		MonoSingleton<GarageManager>.Instance.SwitchScreenToUpgradeView();
	}
}
