/*
 * Applies the saved SFX volume, defaulting to 1, to one audio source on Awake.
 */
using UnityEngine;

public class DynamicAmbientSound : MonoBehaviour {

	public AudioSource  audioSource;
	public void Awake()
	{
		var volume = PlayerPrefs.GetFloat("SFXVolume",1);
		audioSource.volume = volume;
	}
}
