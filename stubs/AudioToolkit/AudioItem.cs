// Audio toolkit stand-in: AudioItem, a named sound of a bank: its clip, its volume and whether it loops.
using System;
using UnityEngine;

[Serializable]
public class AudioItem
{
	public string Name;
	public AudioClip Clip;
	public float Volume = 1f;
	public bool Loop;
}
