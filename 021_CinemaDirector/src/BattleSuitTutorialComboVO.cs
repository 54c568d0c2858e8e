/*
 * Loads voice-over sound banks for three combo categories when the component starts, and plays
 * their name sounds one after another on request. Start runs LoadComboVO, which handles the
 * categories one at a time: it opens each category's asset bundle when bundles are active, then
 * loads its sound bank. Banks this component loaded are kept in a list so OnDestroy can unload and
 * dispose them after closing the bundles. PlayComboVO saves the VO category volume and sets a new
 * one. PlayNextPowerNameSound then chains each name sound through its completion callback and
 * restores the saved volume after the third.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BattleSuitTutorialComboVO : MonoBehaviour
{
    /// <summary>
    /// Number of name sounds in one sequence; positions 0 to 2 are also the indices read from a
    /// language's m_ComboVOOrder entry.
    /// </summary>
    private const int COMBO_LENGTH = 3;
    /// <summary>
    /// Count of name sounds already started, beginning at 0; the next one played uses this value as
    /// its position.
    /// </summary>
    private int m_CurPowerNameSoundPlaying;
    /// <summary>
    /// VO category volume captured by PlayComboVO and written back once the sequence ends.
    /// </summary>
    private float m_OriginalVoVolume;
    public float m_VoVolume = 1f;
    /// <summary>
    /// Only banks this component loaded itself end up here, because LoadSoundBank skips banks the
    /// audio manager already has, so OnDestroy never unloads someone else's bank.
    /// </summary>
    private List<RData> m_CategoriesSoundBankLoaded = new List<RData>();

    #region Combo Categories Bundle
    public void Start()
    {
        StartCoroutine(LoadComboVO());
    }

    public void OnDestroy()
    {
        CloseComboPowerBundle("Sound", "Conjuration");
        CloseComboPowerBundle("Bird", "Behavior");
        CloseComboPowerBundle("Dragon", "Outcome");

        for (int i = 0; i < m_CategoriesSoundBankLoaded.Count; i++)
        {
            // Each bank is unloaded from the audio manager before its data is disposed.
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_CategoriesSoundBankLoaded[i]);
            m_CategoriesSoundBankLoaded[i].Dispose();
        }
        m_CategoriesSoundBankLoaded.Clear();
    }

    public void PlayComboVO()
    {
        // The current volume must be read before it is overwritten, or the restore at the end
        // would write m_VoVolume back.
        m_OriginalVoVolume = MonoSingleton<AudioManager>.Instance.GetCategoryVolume(SoundCategory.VO.ToString());
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), m_VoVolume);
        PlayNextPowerNameSound();
    }

    IEnumerator LoadComboVO()
    {
        // Each yield waits for the previous category to finish, so the banks load strictly in
        // sequence.
        yield return StartCoroutine(LoadComboCategorySoundBanks("Sound", "Conjuration"));
        yield return StartCoroutine(LoadComboCategorySoundBanks("Bird", "Behavior"));
        yield return StartCoroutine(LoadComboCategorySoundBanks("Dragon", "Outcome"));
    }

    IEnumerator LoadComboCategorySoundBanks(string aCategoryName, string aPhaseName)
    {
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            // Waits until the category bundle is open before asking for the sound bank data.
            yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle(PowerUtil.GetComboCategoryBundleVOKey(aCategoryName, aPhaseName)));
        }

        RData soundBankRData = PowerUtil.GetComboCategoryVOSoundBank(aCategoryName, aPhaseName);

        if (!RData.IsNullOrEmpty(soundBankRData))
        {
            yield return StartCoroutine(LoadSoundBank(soundBankRData, SoundCategory.VO.ToString()));
        }
    }

    public IEnumerator LoadSoundBank(RData aSoundBankToLoad, string aCategory)
    {
        if (RData.IsNullOrEmpty(aSoundBankToLoad))
            yield break;

        if (!MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(aSoundBankToLoad))
        {
            // The bank is recorded right after its data loads and before the audio manager step,
            // so OnDestroy still unloads and disposes it if the object is destroyed while that
            // step is pending.
            yield return aSoundBankToLoad.Load();
            m_CategoriesSoundBankLoaded.Add(aSoundBankToLoad);
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(aSoundBankToLoad, aCategory));
        }
    }

    private void CloseComboPowerBundle(string aCategoryName, string aPhaseName)
    {
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            MonoSingleton<AssetBundleManager>.Instance.CloseBundle(PowerUtil.GetComboCategoryBundleVOKey(aCategoryName, aPhaseName));
        }
    }

    void PlayNextPowerNameSound(IAudioObject aSound = null)
    {
        // After the third sound, the saved volume is restored and the chain stops; the callback's
        // sound argument is not used.
        if (m_CurPowerNameSoundPlaying >= COMBO_LENGTH)
        {
            MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), m_OriginalVoVolume);
            return;
        }

        // The counter advances before playing, so the completion callback of this sound sees the
        // next position. For example, 0 becomes 1 and position 0 plays, then 1 becomes 2 and
        // position 1 plays, then 2 becomes 3 and position 2 plays, and the next call sees 3 and
        // restores the volume.
        m_CurPowerNameSoundPlaying++;

        IAudioObject audioObject = PlayPowerNameSound(m_CurPowerNameSoundPlaying - 1);
        if (audioObject != null)
        {
            audioObject.SetPlayingCompleteCallback(PlayNextPowerNameSound);
        }
        else
        {
            // When no sound object comes back, the chain moves on immediately so it still reaches
            // the volume restore.
            PlayNextPowerNameSound();
        }
    }

    IAudioObject PlayPowerNameSound(int aCategoryIndex)
    {
        string comboEventName = string.Empty;
        int categoryIndex = aCategoryIndex;
        // If the current VO language has an order entry, the position is mapped through it. For
        // example, an order of [2,0,1] plays the dragon name first. Otherwise the position is used
        // as the category directly.
        if (MonoSingleton<ComboPowerManager>.Instance.m_ComboVOOrder.ContainsKey(I2.Loc.LocalizationManager.CurrentLanguageCodeVO))
        {
            categoryIndex = MonoSingleton<ComboPowerManager>.Instance.m_ComboVOOrder[I2.Loc.LocalizationManager.CurrentLanguageCodeVO][aCategoryIndex];
        }

        switch (categoryIndex)
        {
            case 0:
                comboEventName = "SOUNDCONJURATION_NAME_VO";
                break;
            case 1:
                comboEventName = "BIRDBEHAVIOR_NAME_VO";
                break;
            case 2:
                comboEventName = "DRAGONOUTCOME_NAME_VO";
                break;
            // Any other category index yields null, which PlayNextPowerNameSound treats as "skip
            // to next".
            default:
                return null;
        }

        return MonoSingleton<AudioManager>.Instance.PlaySound(comboEventName);
    }
    #endregion
}
