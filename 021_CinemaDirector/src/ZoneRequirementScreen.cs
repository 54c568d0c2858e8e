/*
 * Popup that lists what a map zone needs before it can be unlocked: a team level and a set of
 * knight types. InitInfos takes the zone's requirement data and spawn object and shows the zone
 * name. It then marks each met requirement and enables the unlock button only when
 * ZoneRequirementData reports all of them fulfilled. Unlocking hides the popup, activates the
 * spawn and refreshes the world zones; backing out hides it and re-enables m_Fortrex controls.
 */
using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ZoneRequirementScreen : UIScreen
{
  public TextMeshProUGUI ZoneNameText;

  public TextMeshProUGUI LevelText;
  
  public GameObject LevelCheckbox;
  public List<KnightRequirementBox> KnightBox;
  public List<ImageIgloo> m_KnightPictures;
  public List<ImageIgloo> m_FamilyPictures;
  public List<ImageIgloo> m_PixelPictures;
  public float m_KnightOpacityFactor = 0.5f;
  public float m_PixelOpacityFactor;
  public ButtonIgloo UnlockButton;
  public GameObject m_LockIcon;
  public GameObject m_UnlockedIcon;
  public ImageIgloo m_ZoneImage;
  public LocalizationID LevelLocalization;

  private  ZoneRequirementData ZoneRequirement;
  private ZoneRequirementSpawn ZoneRequirementSpawn;

  public override void InitInfos(object a_Infos)
  {
    var data = (object[]) a_Infos;

    // Expects the requirement data first and the spawn second; the as-casts leave a field null
    // when the type is wrong.
    ZoneRequirement = data[0] as ZoneRequirementData;
    
    ZoneRequirementSpawn = data[1] as ZoneRequirementSpawn;
    
    // The locked icon is the default; UpdateRequirementInfo sets both icons again right after.
    m_LockIcon.SetActive(true);
    m_UnlockedIcon.SetActive(false);
    ZoneNameText.text = ZoneRequirement.m_NameLocID.Text;

    UpdateRequirementInfo();

    base.InitInfos(a_Infos);
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
  }

  public void OnClickBack()
  {
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
  }

  protected void OnDestroy()
  {
    MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
    base.OnDestroy();
  }

  public void OnClickUnlock()
  {
    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);

    ZoneRequirementSpawn.Activate();

    // The zone refresh is skipped when no world map manager exists.
    if (MonoSingleton<WorldMapManager>.Instance != null)
    {
      MonoSingleton<WorldMapManager>.Instance.UpdateWorldZones();
    }
  }


  private void UpdateRequirementInfo()
  {
    UpdateLevelRequirement();
    UpdateKnightRequirement();

    bool RequirementsFulfilled = ZoneRequirementData.AreRequirementsFulfilled(ZoneRequirement);

    UnlockButton.interactable = RequirementsFulfilled;

    m_LockIcon.SetActive(!RequirementsFulfilled);
    m_UnlockedIcon.SetActive(RequirementsFulfilled);
  }


  void UpdateLevelRequirement()
  {
    LevelText.text = LevelLocalization.Text + " " + ZoneRequirement.LevelRequired;

    // Adding 1 makes the check pass when TeamLevel is at least LevelRequired: with LevelRequired
    // 5, TeamLevel 5 gives 6 > 5 and ticks the box, while TeamLevel 4 gives 5 and does not.
    int teamLevel = MonoSingleton<ProgressionManager>.Instance.TeamLevel + 1;
    if (teamLevel > ZoneRequirement.LevelRequired)
    {
      // The checkbox is only switched on here, never off.
      LevelCheckbox.SetActive(true);
    }

    switch(ZoneRequirement.m_Zone)
    {
      case EZone.Knightonia:
        m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
        break;
      case EZone.Wasteland:
        m_ZoneImage.ChangeSprite("UiZoneWasteland_Ui");
        break;
      case EZone.Aurumville:
        m_ZoneImage.ChangeSprite("UiZoneAurumville_Ui");
        break;
      case EZone.Rockland:
        m_ZoneImage.ChangeSprite("UiZoneRockland_Ui");
        break;
      // Any other zone falls back to the Knightonia picture.
      default:
        m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
        break;
    }
  }


  void UpdateKnightRequirement()
  {
    // PictureIdx follows each box's position, so the three picture lists must line up with
    // KnightBox and be at least as long wherever a required knight is locked.
    int PictureIdx = 0;
    foreach (KnightRequirementBox KnightRequirement in KnightBox)
    {
      if (ZoneRequirement.KnightRequired.IndexOf(KnightRequirement.KnightType) != -1)
      {
        if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(KnightRequirement.KnightType))
        {
          KnightRequirement.Checkbox.SetActive(true);
        }
        else
        {
          // A zero-duration cross-fade sets the alpha at once, dimming locked required knights;
          // the pixel art uses its own factor, whose field default is 0.
          m_KnightPictures[PictureIdx].CrossFadeColor(new Color(1f, 1f, 1f, m_KnightOpacityFactor), 0f, ignoreTimeScale: false, useAlpha: true);
          m_FamilyPictures[PictureIdx].CrossFadeColor(new Color(1f, 1f, 1f, m_KnightOpacityFactor), 0f, ignoreTimeScale: false, useAlpha: true);
          m_PixelPictures[PictureIdx].CrossFadeColor(new Color(1f, 1f, 1f, m_PixelOpacityFactor), 0f, ignoreTimeScale: false, useAlpha: true);
        }
      }

      // Every box gets its knight's localized first name, whether that knight is required or not.
      KnightRequirement.m_KnightName.text = EKnightMap.GetKnightData(KnightRequirement.KnightType).LocalizedFirstName;
      PictureIdx++;
    }
  }
}
