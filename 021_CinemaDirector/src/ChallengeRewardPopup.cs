/*
 * Reward popup that shows a stud icon for a challenge rarity with a localised description; the
 * icon texture loads in a coroutine and closing hides the screen, then runs the callback.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChallengeRewardPopup : UIScreen
{
    public RawImage m_IconStudReward;
    public TextMeshProUGUI m_RewardDescription;
    
    private System.Action m_Callback;
    
    private EChallengeRarity m_ChallengeRarity;
    
    /// <summary>
    /// The first placeholder takes the upper-case retina value from the asset bundle manager, the
    /// second the rarity name chosen in WaitTexture.
    /// </summary>
    private const string REWARD_TEXTURE_LINKAGE = "Screens/ResultScreen/Images/{0}/UiIconChallenge{1}_Ui";
    
    private const string REWARD_DESCRIPTION_ID = "Reward/ChallengeRewardDescription";
    
    private void Awake()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
    }
    
    private void OnBackButtonPressed()
    {
        Hide();
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
    }
    
    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);
        // Element 0 is the callback and element 1 the rarity; with a null or empty array the
        // rarity keeps its previous value.
        object[] array = (object[])aInfos;
        if (array != null && array.Length > 0)
        {
            m_Callback = (System.Action)array[0];
            m_ChallengeRarity = (EChallengeRarity)array[1];
        }
        m_RewardDescription.text = I2.Loc.LocalizationManager.GetTermTranslation(REWARD_DESCRIPTION_ID);
        // Stopping before starting ensures only one texture load runs if InitInfos is called
        // again.
        StopCoroutine("WaitTexture");
        StartCoroutine("WaitTexture");
    }
    
    private IEnumerator WaitTexture()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
        string studName;
        // Unlisted rarities fall back to "Common"; SILVER, for example, fills the second
        // placeholder with "Silver".
        switch (m_ChallengeRarity)
        {
            case EChallengeRarity.BRONZE:
                studName = "Bronze";
                break;
            case EChallengeRarity.SILVER:
                studName = "Silver";
                break;
            case EChallengeRarity.GOLD:
                studName = "Gold";
                break;
            default:
                studName = "Common";
                break;
        }
        string texturePath = string.Format(REWARD_TEXTURE_LINKAGE, MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper(), studName);
        // Cleared first so the loop below runs until a load succeeds rather than stopping on an
        // old texture.
        m_IconStudReward.texture = null;
        do
        {
            // Tries the load once per frame until Resources returns a texture, so a path that
            // never resolves keeps the coroutine running.
            m_IconStudReward.texture = Resources.Load<Texture>(texturePath);
            yield return waitFps;
        }
        while (m_IconStudReward.texture == null);
    }
    
    protected void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
        base.OnDestroy();
    }
    
    public void OnConfirmButtonClicked()
    {
        Hide();
    }
    
    private void Hide()
    {
        // Hides through the screen map entry for this popup, then runs the callback.
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.ChallengeRewardPopup].m_Screen);
        if (m_Callback != null)
        {
            m_Callback();
        }
    }
}
