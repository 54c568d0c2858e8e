/*
 * Shows a weekly boss portrait on the world map and handles clicks on it. Init builds a resource
 * path from the enemy name. Only when the enemy changes does it release the previous sprite
 * reference and take a new one. Disabling or destroying the object releases the reference and
 * clears the image. A click plays an optional sound and, once a tutorial step is complete, opens
 * the gauntlet or login popup.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyBossWorldMap : UnityBehaviour
{
	const string BOSS_ICON_LINKAGE = "Combat/UI/Portraits/UiBossPict{0}_Ui";

    public ESFX m_SoundToPlay = ESFX.None;
	public Image m_Image;

    EnemyData m_CurrentEnemyData;

    void OnDestroy()
    {
        SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Image.sprite);
        m_Image.sprite = null;
    }

    public void Init(EnemyData a_EnemyData)
	{
		// Fills the {0} slot with the enemy name; for example, the name Rex gives
		// Combat/UI/Portraits/UiBossPictRex_Ui.
		string iconLinkage = BOSS_ICON_LINKAGE.Replace("{0}", a_EnemyData.Name);

        // Passing the same enemy again keeps the current sprite, so no reference is released or
        // added.
        if (m_CurrentEnemyData != a_EnemyData)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Image.sprite);
            m_Image.sprite = SpriteResourcesManager.InstanceOrCreate.AddSpriteReference(iconLinkage);
        }

        m_CurrentEnemyData = a_EnemyData;
    }
	
	void OnEnable()
	{
	}
    void OnDisable()
    {
        SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Image.sprite);
        m_Image.sprite = null;
    }

    public void OnBossClicked()
	{
        if(this.m_SoundToPlay != ESFX.None)
            MonoSingleton<AudioManager>.Instance.PlaySound(this.m_SoundToPlay.ToString());

        // Until this tutorial step is complete, a click does nothing beyond the sound.
        if (MonoSingleton<TutorialManager>.Instance.IsSingleTutorialComplete(ETutorialStep.ToChallengeConfirmTutorial))
        {
            // The gauntlet popup needs a logged-in account; otherwise the login prompt opens
            // instead.
            if (MonoSingleton<LegoIdManager>.Instance.IsLoggedIn)
            {
                 ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.GauntletPopup].m_Screen);
            }
            else
            {
                ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.LoginLegoIdPopup].m_Screen);
            }
        }
    }
}
