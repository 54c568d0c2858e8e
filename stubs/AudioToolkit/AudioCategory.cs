// Audio toolkit stand-in: AudioCategory, a group of the items of a bank.
using System;

[Serializable]
public class AudioCategory
{
	public AudioItem[] AudioItems = new AudioItem[0];
}
