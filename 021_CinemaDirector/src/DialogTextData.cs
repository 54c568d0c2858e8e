/*
 * Serializable record of one dialog line: localization ID, speaker, direction, audio name and
 * sound bank strings.
 */
using System;
using I2.Loc;
using UnityEngine;

[Serializable]
public class DialogTextData
{
	public LocalizationID m_LocID;

	public EDialogSpeaker Speaker;

	public EDialogDirection DialogDirection;

	public string AudioToPlay;

	public string m_SoundBankToLoadAsync;

	public string m_SoundBankGUID;
}
