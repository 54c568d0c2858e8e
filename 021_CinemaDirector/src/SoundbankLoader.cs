/*
 * Loads m_ScreenSoundBank as an SFX bank when the object starts and unloads it when the object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SoundbankLoader : MonoBehaviour
{
    public RData m_ScreenSoundBank = null;

    void Start ()
    {
        StartCoroutine(LoadSoundBank());
    }

    public IEnumerator LoadSoundBank()
    {
        SoundBankInfo info = new SoundBankInfo(m_ScreenSoundBank, SoundCategory.SFX.ToString());
        yield return AudioManager.Instance.LoadSoundBank(info);
        yield break;
    }

    private void OnDestroy()
    {
        AudioManager.Instance.UnloadSoundBank(m_ScreenSoundBank);
    }
}
