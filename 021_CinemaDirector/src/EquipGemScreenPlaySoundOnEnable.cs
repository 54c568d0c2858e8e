/*
 * Plays the inherited on-enable sound only when the loading screen is not active in the screen
 * manager.
 */
using UnityEngine;
using BelmeZa;
public class EquipGemScreenPlaySoundOnEnable : PlaySoundOnEnable {

	protected override void OnEnable()
	{
		 if(!MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen( EScreenMap.GetValue(EScreen.Loading).m_Screen))
		 {
		 	base.OnEnable();
		 }
	}
}
