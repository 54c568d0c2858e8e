/*
 * Displays one mission in a zone row: its level id, an icon per challenge showing done or not
 * done, and the texture and description of the selected challenge. Init binds a MissionData and
 * selects challenge 0. OnChallengeClicked swaps the icon texture through SpriteResourcesManager,
 * releasing the previous reference before taking a new one, and Pool releases it. The compass
 * buttons forward clicks to the owning ZoneScrollItem through OnCompassClickedCallback, and
 * UpdateCompass sets their state.
 */
using BelmeZa;
using System;
using TMPro;
using UnityEngine;
using UL = UnityEngine.UI;

public class ZoneScrollItemMission : UnityBehaviour
{
    #region Constants

    #endregion Constants

    #region Public callbacks

    /// <summary>
    /// Called with this row's mission when a compass is added and with null when it is removed.
    /// </summary>
    public Action<MissionData> OnCompassClickedCallback;

    #endregion Public callbacks

    #region Public properties

    public TextMeshProUGUI m_LevelId;

    public TextMeshProUGUI m_Desc;

    public UL.Image m_Background;

    public UL.RawImage m_Icon;

    public ButtonIgloo m_CompassButton;

    public ButtonIgloo m_RemoveCompassButton;

    public ButtonIgloo[] m_ChallengeButtonList;

    public LinkImageIgloo[] m_ChallengeImageList;

    #endregion Public properties

    #region Private properties

    private MissionData m_MissionData;

    private ChallengeData m_ChallengeData;

    #endregion Private properties

    #region Accessor

    public MissionData MissionData
    {
        get
        {
            return this.m_MissionData;
        }
    }
    #endregion //Accessor

    public void Init(MissionData a_MissionData)
    {
        // A null mission leaves the row showing whatever it was bound to before.
        if (a_MissionData == null)
        {
            return;
        }

        m_MissionData = a_MissionData;
        // Clears the random-battle flag on the shared MissionData object itself, not on a copy
        // held by this row.
        m_MissionData.m_IsRandomBattle = false;

        int l_Count = m_ChallengeImageList.Length;

        ChallengeData l_ChallengeData;
        for (int i = 0; i < l_Count; ++i)
        {
            l_ChallengeData = m_MissionData.GetChallengeByIndex(i);

            if (l_ChallengeData == null)
            {
                // A missing challenge leaves that slot's previous sprite in place.
                continue;
            }

            if(MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneForMission(m_MissionData, l_ChallengeData.m_UniqueId))
            {
                // The sprite name comes from replacing {0} with a colour string: the reward colour
                // when the challenge is done for this mission, the NONE colour otherwise.
                m_ChallengeImageList[i].ChangeSprite("UiIconChallenge{0}_Ui".Replace("{0}", ChallengeManager.ConvertPowerColorToString(l_ChallengeData.m_RewardColor)));
            }
            else 
            {
                m_ChallengeImageList[i].ChangeSprite("UiIconChallenge{0}_Ui".Replace("{0}", ChallengeManager.ConvertPowerColorToString(EPowerColor.NONE)));
            }
        }

        m_Icon.texture = null;
        // Only missions with an even index in the zone show the background, giving alternating
        // stripes.
        m_Background.enabled = m_MissionData.m_IndexInZone % 2 == 0;

        if( m_MissionData.m_ZoneIndex != EZoneIndex.LAVALAND)
        {
            // Both parts are one-based: zone index 1 with IndexInZone 0 gives "2-1". LAVALAND uses
            // its raw zone value.
            m_LevelId.text = ((int)m_MissionData.m_ZoneIndex + 1) + "-" + (m_MissionData.m_IndexInZone + 1);
        }
        else
        {
            m_LevelId.text = "" + (int)m_MissionData.m_ZoneIndex + "-" + (m_MissionData.m_IndexInZone + 1);
        }
        

        // Hidden here; ZoneScrollItem.UnPool then calls UpdateCompass, which shows it again for
        // the current compass target.
        if (m_RemoveCompassButton.gameObject.activeInHierarchy)
        {
            m_RemoveCompassButton.gameObject.SetActive(false);
        }

        // If challenge 0 is already selected, this returns early without reloading; Pool clears
        // the selection so a pooled row always reloads.
        OnChallengeClicked(0);
    }

    #region Compass

    public void OnCompassClicked(bool a_AddCompass)
    {
        // The remove button is visible exactly while a compass is set from this row.
        m_RemoveCompassButton.gameObject.SetActive(a_AddCompass);

        if (OnCompassClickedCallback != null)
        {
            OnCompassClickedCallback(a_AddCompass?this.MissionData:null);
        }
    }

    public void UpdateCompass(bool a_IsInteractable)
    {
        m_CompassButton.interactable = a_IsInteractable;

        // Keeps the remove button visible exactly when the compass button is not interactable, and
        // only calls SetActive when the state differs.
        if (m_RemoveCompassButton.gameObject.activeInHierarchy != !a_IsInteractable)
        {
            m_RemoveCompassButton.gameObject.SetActive(!a_IsInteractable);
        }

    }

    #endregion

    #region Challenges

    public void OnChallengeClicked(int a_Index)
    {
        // Re-selecting the current challenge does nothing. This also happens when there is no
        // challenge at that index and none is selected, because null equals null.
        if (m_ChallengeData == m_MissionData.GetChallengeByIndex(a_Index))
        {
            return;
        }

        m_ChallengeData = m_MissionData.GetChallengeByIndex(a_Index);

        int l_Length = m_ChallengeButtonList.Length;
        for (int i = 0; i < l_Length; ++i)
        {
            // The selected challenge's button is disabled and every other one is enabled, so the
            // disabled button marks the selection.
            m_ChallengeButtonList[i].interactable = i != a_Index;
        }

        string l_Path = CreatePath();

        // Releases the old texture reference before the new one is added, so each row holds at
        // most one reference.
        if (m_Icon.texture != null)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Icon.texture);
            m_Icon.texture = null;
        }

        m_Icon.texture = SpriteResourcesManager.InstanceOrCreate.AddTextureReference(l_Path);
        // The texture is still requested when m_ChallengeData is null, in which case CreatePath
        // gives an empty path.
        m_Desc.text = ChallengeManager.GetDescription(m_ChallengeData);
    }

    #endregion Challenges

    #region MonoBehaviour

    /// <summary>
    /// Re-enabling refreshes the level id and reselects challenge 0; an unbound row does nothing.
    /// </summary>
    public void OnEnable()
    {
        if (m_MissionData == null)
        {
            return;
        }

        if (m_MissionData.m_ZoneIndex != EZoneIndex.LAVALAND)
        {
            m_LevelId.text = ((int)m_MissionData.m_ZoneIndex + 1) + "-" + (m_MissionData.m_IndexInZone + 1);
        }
        else
        {
            m_LevelId.text = "" + (int)m_MissionData.m_ZoneIndex + "-" + (m_MissionData.m_IndexInZone + 1);
        }

        OnChallengeClicked(0);
    }

    /// <summary>
    /// Stops coroutines, releases the icon texture and forgets the selected challenge, so the next
    /// Init reloads the icon.
    /// </summary>
    public void Pool()
    {
        StopAllCoroutines();

        if (m_Icon.texture != null)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Icon.texture);
            m_Icon.texture = null;
        }

        m_ChallengeData = null;
    }

    #endregion MonoBehaviour

    #region Private methods

    private string CreatePath()
    {
        // Replaces {R} in the challenge's texture linkage with the upper-cased current retina
        // value. Without a challenge it returns an empty string.
        return m_ChallengeData != null ? m_ChallengeData.m_TextureLinkage.Replace("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper()) : string.Empty;
    }

    #endregion Private methods

     
}
