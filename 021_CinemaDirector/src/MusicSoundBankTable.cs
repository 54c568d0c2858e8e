/*
 * Resolves sound banks stored as RData entries to their AudioController, first AudioCategory and
 * item array, and moves selected items between two banks. A bank is found by GUID, its target is
 * treated as a GameObject, and only category 0 of its controller is used. Swapping first copies
 * the selected items each way, then removes them from their source banks.
 */
using System.Runtime.Remoting.Contexts;
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class MusicSoundBankTable : ScriptableObject
{
    //field
    public RData[] m_SoundBank;

    //methods
    public AudioController GetAudioController(RData aSoundBankRData)
    {
        // The target is cast to GameObject, and null is returned when it has no AudioController or
        // no category array.
        AudioController audioController = ((System.Object)aSoundBankRData.target as GameObject).GetComponent<AudioController>();

        if (audioController == null || audioController.AudioCategories == null)
        {
            return null;
        }

        return audioController;
    }

    public AudioCategory GetAudioCategory(AudioController aAudioController)
    {
        return aAudioController.AudioCategories[0];
    }

    public AudioItem[] GetAllItemInSoundBank(AudioCategory aAudioCategory)
    {
        return aAudioCategory.AudioItems;
    }

    public AudioItem[] GetAllItemInSoundBank(string aSoundBankGUID)
    {
        return GetAllItemInSoundBank(GetAudioCategory(GetAudioController(GetSoundBankInMusicSoundBankTable(aSoundBankGUID))));
    }

    public void SwapItemsSoundBankToSoundBank(RData aSoundBankRData1, RData aSoundBankRData2, List<int> aItemsSelectedSounbank1 = null,  List<int> aItemsSelectedSounbank2 = null)
    {
        AudioController audioController1 = GetAudioController(aSoundBankRData1);
        AudioController audioController2 = GetAudioController(aSoundBankRData2);
        AudioCategory   audioCategory1   = GetAudioCategory(audioController1);
        AudioCategory   audioCategory2   = GetAudioCategory(audioController2);
        AudioItem[]     aSoundBankItems1 = GetAllItemInSoundBank(audioCategory1);
        AudioItem[]     aSoundBankItems2 = GetAllItemInSoundBank(audioCategory2);

        // Counts are taken before any additions, so each delete pass walks only the giver's
        // original entries.
        int aSoundBankGiverCount1 = aSoundBankItems1.Length;
        int aSoundBankGiverCount2 = aSoundBankItems2.Length;

        if (aSoundBankItems1.Length > 0)
        {
            AddElementInSoundBank(aSoundBankGiverCount1, aItemsSelectedSounbank1, audioCategory2, aSoundBankItems1);
        }

        if (aSoundBankItems2.Length > 0)
        {
            AddElementInSoundBank(aSoundBankGiverCount2, aItemsSelectedSounbank2, audioCategory1, aSoundBankItems2);
        }

        DeleteElementInSoundBank(aSoundBankGiverCount1, aItemsSelectedSounbank1, audioCategory1);
        DeleteElementInSoundBank(aSoundBankGiverCount2, aItemsSelectedSounbank2, audioCategory2);
    }

    public void AddElementInSoundBank(int aSoundBankGiverCount , List<int> aSelectedItems, AudioCategory aSoundBankReceiverItems, AudioItem[] aItemToAdd)
    {
        for (int i = 0; i < aSoundBankGiverCount; i++)
        {
            // Selection lists are flags parallel to the giver's items, where 1 means move. Each
            // list needs at least giver-count entries, and a null list moves nothing.
            if (aSelectedItems != null && aSelectedItems[i] == 1)
            {
                ArrayHelper.AddArrayElement(ref aSoundBankReceiverItems.AudioItems, aItemToAdd[i]);
            }
        }
    }

    public void DeleteElementInSoundBank(int aSoundBankGiverCount, List<int> aSelectedItems, AudioCategory aSoundBankGiverItems)
    {
        for (int i = 0; i < aSoundBankGiverCount; i++)
        {
            if (aSelectedItems != null && aSelectedItems[i] == 1)
            {
                ArrayHelper.DeleteArrayElement(ref aSoundBankGiverItems.AudioItems, i);
                // The flag is removed and both i and the count step back, so the list and array
                // stay aligned. Example: with flags [1,0,1] over three items, i=0 deletes item 0
                // and the flags become [0,1], then i=1 deletes the original third item. The
                // caller's list loses those flags.
                aSelectedItems.RemoveAt(i);
                i--;
                aSoundBankGiverCount--;
            }
        }
    }

    public RData GetSoundBankInMusicSoundBankTable(string aSoundBankGuid)
    {
        for (int i = 0; i < m_SoundBank.Length; i++)
        {
            // Linear search by GUID: the first match wins, and null means none matched.
            if (m_SoundBank[i].GUID == aSoundBankGuid)
            {
                return m_SoundBank[i];
            }
        }
        return null;
    }
}
